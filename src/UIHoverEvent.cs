/*
 * Hover feedback whose two methods take an EventHandler, matching the listener signature that
 * EventHandler invokes. OnHover fires the shared static hover-sound callback, sets a uniform
 * hoverScale, and shows the ChangeTextLanguage component found in Start. OnExit returns the object
 * to defaultScale and hides that component.
 */
using UnityEngine;

namespace telnotia
{
    public class UIHoverEvent : MonoBehaviour
    {
        public static System.Action onPlayHoverSound;

        [HideInInspector]
        private ChangeTextLanguage changeTextLanguage;

        public float hoverScale = 1.1f;

        [HideInInspector]
        public Vector3 defaultScale = Vector3.one;

        void Start()
        {
            changeTextLanguage = GetComponent<ChangeTextLanguage>();
        }

        public void OnHover(EventHandler eventHandler)
        {
            if (null != onPlayHoverSound)
            {
                onPlayHoverSound.Invoke();
            }

            // hoverScale is an absolute scale, not a factor applied to defaultScale.
            transform.localScale = new Vector3(hoverScale, hoverScale, hoverScale);

            if (null != changeTextLanguage)
            {
                changeTextLanguage.Show();
            }
        }

        public void OnExit(EventHandler eventHandler)
        {
            transform.localScale = defaultScale;

            if (null != changeTextLanguage)
            {
                changeTextLanguage.Hide();
            }
        }
    }
}
