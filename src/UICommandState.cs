/*
 * Holds the state of one command-bar area: its type, its button, per-state sprites, and a
 * currentState integer. SetSprite shows the sprite for the current state; for the Command type it
 * also shows child objects only while collapsed and resets the button's alpha. ForceAppendSprite
 * swaps in an extra sprite once. Twinkle, called each frame, pulses the button's alpha between 0.2
 * and 1, and StopTwinkle restores full opacity.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace telnotia
{
    /// <summary>  UICommand에서 사용되는 각 영역의 상태를 담당하는 클래스 </summary>	
    [System.Serializable]
    public class UICommandState
    {
        public enum UICommandType
        {
            Process = 0,
            Control,
            Repeat,
            PlaybackSpeed,
            Command,
            Sound,
            Detail,
            Information,
            Exit
        }

        public enum ProcessState
        {
            Disassemble = 0,
            Assemble
        }

        public enum ControlState
        {
            Pause = 0,
            Play
        }

        public enum RepeatPlaybackState
        {
            Disable = 0,
            Enable
        }

        public enum PlaybackSpeedState
        {
            One = 0,
            Half,
            Quarter
        }

        public enum CommandState
        {
            Collapsed = 0,
            Expanded
        }

        public enum SoundState
        {
            TurnOn = 0,
            TurnOff
        }

        public enum DetailState
        {
            Show = 0,
            Hide
        }

        public enum InformationState
        {
            Show = 0,
            Hide
        }

        public UICommandType commandType;

        public Button buttonUI;
        public List<Sprite> sprites;

        public List<GameObject> childs;

        /// <summary>
        /// Used both as an index into sprites and as the value of the enum matching commandType;
        /// for example, 1 means Expanded for Command or Half for PlaybackSpeed. It must stay below
        /// sprites.Count.
        /// </summary>
        public int currentState;

        public Sprite appendSprite; //sound 에 대한 append sprite임.

        struct TwinkleInfo
        {
            public const float speed = 1.3f;
            public const float minAlpha = 0.2f;
            public const float maxAlpha = 1.0f;

            public bool towardIncrement;
        }

        TwinkleInfo twinkleInfo;

        public void SetSprite()
        {
            if (null != buttonUI)
                buttonUI.GetComponent<Image>().sprite = sprites[currentState];

            if (UICommandType.Command == commandType)
            {
                foreach (var child in childs)
                {
                    // Children are active when currentState is 0 (Collapsed) and hidden when it is
                    // Expanded.
                    child.SetActive((int)CommandState.Collapsed == currentState);
                }

                if (null == buttonUI)
                    return;

                var col = buttonUI.GetComponent<Image>().color;
                col.a = 1.0f; //투명도 초기화
                buttonUI.GetComponent<Image>().color = col;
            }
        }

        /// <summary>  이 것은 표시 오브젝트를 임의로 설정방법 </summary>	
        public bool ForceAppendSprite()
        {
            if (null == buttonUI)
                return false;

            if (null == appendSprite)
                return false;

            // Returns false when the sprite already carries appendSprite's name, so the method
            // reports true only when it makes the swap; the match is by name, not by reference.
            if (buttonUI.GetComponent<Image>().sprite.name.Equals(appendSprite.name))
                return false;

            buttonUI.GetComponent<Image>().sprite = appendSprite;
            return true;
        }

        public void SetActive(bool active)
        {
            if (null != buttonUI)
                buttonUI.gameObject.SetActive(active);
        }

        public void Twinkle()
        {
            if (null == buttonUI)
                return;

            var col = buttonUI.GetComponent<Image>().color;

            // At speed 1.3, a full sweep between 0.2 and 1.0 takes about 0.8 / 1.3 ≈ 0.62 unscaled
            // seconds, so one fade down and back up lasts about 1.23 s.
            col.a += Time.unscaledDeltaTime * TwinkleInfo.speed * (twinkleInfo.towardIncrement ? 1 : -1);

            // An overshoot is clamped to the bound and the direction flips there; towardIncrement
            // starts false, so the pulse first fades down.
            if (col.a < TwinkleInfo.minAlpha)
            {
                col.a = TwinkleInfo.minAlpha;
                twinkleInfo.towardIncrement = true;
            }
            else if (col.a > TwinkleInfo.maxAlpha)
            {
                col.a = TwinkleInfo.maxAlpha;
                twinkleInfo.towardIncrement = false;
            }

            buttonUI.GetComponent<Image>().color = col;
        }

        public void StopTwinkle()
        {
            if (null == buttonUI)
                return;

            var col = buttonUI.GetComponent<Image>().color;
            col.a = TwinkleInfo.maxAlpha;
            buttonUI.GetComponent<Image>().color = col;
        }
    }
}
