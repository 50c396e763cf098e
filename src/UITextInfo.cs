/*
 * Groups the process, unit-name and action texts, the slider, and the full-list controls of an
 * information panel, and tracks whether the full list is shown. PopupFullList fills the list and
 * shows its canvas only when the toggle button is visible and the state is Show; the vertical line
 * mirrors the canvas. UpdateTwinkleSlider, called each frame after StartTwinkleSlider, pulses the
 * alpha of the first Image found on the slider or its children a few times and then stops.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace telnotia
{
    [System.Serializable]
    public class UITextInfo
    {
        public enum FullListState
        {
            Hide = 0,
            Show,
        }

        public Image backUI;
        public Text processUI; // 분해 조립
        public Text unitnameUI; // 명칭
        public Text actionUI; // 액션?
        public Slider slider;

        public int slideOrder;

        FullListState fullListState = FullListState.Hide;

        public Button fullListButton;
        public List<Sprite> fullListSprites;

        public Canvas fullListCanvas;

        public FullListScrollableList fullListScrollableList;
        public Image fullListVerticalLine;

        public void SetFullListState(FullListState state)
        {
            fullListState = state;
        }

        public FullListState GetFullListState()
        {
            return fullListState;
        }

        public void SetSprite()
        {
            // fullListSprites is indexed by state, so entry 0 is for Hide and entry 1 is for Show.
            fullListButton.GetComponent<Image>().sprite = fullListSprites[(int)fullListState];
        }

        public void PopupFullList(List<string> unitNames, System.Action<int> onElementClicked)
        {
            // With no names, the list is not reinitialized.
            if (unitNames.Count > 0)
            {
                fullListScrollableList.Initialize(unitNames, onElementClicked);
            }

            // A hidden toggle button closes the canvas regardless of fullListState.
            if (true == fullListButton.gameObject.activeSelf)
            {
                fullListCanvas.gameObject.SetActive(fullListState == FullListState.Show);
            }
            else // 버튼 없이 가지면 강제로 닫음
            {
                fullListCanvas.gameObject.SetActive(false);
            }

            fullListVerticalLine.gameObject.SetActive(fullListCanvas.gameObject.activeSelf);
        }

        public void ShowFullListCanvas(bool showFlag)
        {
            fullListCanvas.gameObject.SetActive(showFlag);
            fullListVerticalLine.gameObject.SetActive(showFlag);
        }

        public void SetActive(bool active)
        {
            backUI.gameObject.SetActive(active);
            processUI.gameObject.SetActive(active);
            unitnameUI.gameObject.SetActive(active);
            actionUI.gameObject.SetActive(active);
            slider.gameObject.SetActive(active);
            fullListButton.gameObject.SetActive(active);
            fullListVerticalLine.gameObject.SetActive(active);
        }

        struct TwinkleInfo
        {
            public const float speed = 3;
            public const float minAlpha = 0.23f;
            public const float maxAlpha = 1.0f;
            /// <summary>
            /// The pulse stops when count exceeds maxCount, that is, the third time alpha reaches
            /// the minimum.
            /// </summary>
            public const int maxCount = 2;

            public bool towardIncrement;
            public int count;

            public bool active;
        }

        TwinkleInfo twinkleInfo;

        /// <summary>
        /// Restarts with count zero and alpha rising, even if a pulse is already running.
        /// </summary>
        public void StartTwinkleSlider()
        {
            twinkleInfo.active = true;
            twinkleInfo.count = 0;
            twinkleInfo.towardIncrement = true;
        }

        public void UpdateTwinkleSlider()
        {
            if (null == slider || false == twinkleInfo.active)
                return;

            var col = slider.GetComponentInChildren<Image>().color;

            // At speed 3, one sweep between 0.23 and 1.0 takes about 0.26 s. Starting from full
            // alpha, the first rise clamps at once, and the pulse ends after three dips, about 1.3
            // s later.
            col.a += Time.unscaledDeltaTime * TwinkleInfo.speed * (twinkleInfo.towardIncrement ? 1 : -1);

            if (col.a > TwinkleInfo.maxAlpha)
            {
                col.a = TwinkleInfo.maxAlpha;
                twinkleInfo.towardIncrement = false;
            }
            else if (col.a < TwinkleInfo.minAlpha)
            {
                col.a = TwinkleInfo.minAlpha;
                twinkleInfo.towardIncrement = true;

                twinkleInfo.count++;

                if (TwinkleInfo.maxCount < twinkleInfo.count)
                {
                    twinkleInfo.active = false;
                    twinkleInfo.count = 0;

                    // The slider is left at minimum alpha, not restored to full, when the pulse
                    // ends.
                    col.a = TwinkleInfo.minAlpha;
                }
            }

            slider.GetComponentInChildren<Image>().color = col;
        }
    }
}
