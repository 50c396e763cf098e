/*
 * Quits the application after a short unscaled delay once Confirm is called, and switches off
 * input on a set of UI objects while it waits. Awake re-enables the Button, PointerEvent,
 * UIHoverEvent and EventTrigger components on each listed object and sets the state to Default.
 * Confirm moves to the Confirm state and disables those same components. Update then adds unscaled
 * frame time while in that state and calls Application.Quit once the total exceeds waitSeconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace telnotia
{
    public class ExitApplication : MonoBehaviour
    {
        /// <summary>
        /// Objects whose Button, PointerEvent, UIHoverEvent and EventTrigger components are
        /// toggled; any of these components missing on an element is simply skipped.
        /// </summary>
        public List<GameObject> uiElements = new List<GameObject>();

        /// <summary>
        /// Delay in unscaled seconds before quitting; with 0.5 at 60 fps (about 0.0167 s per
        /// frame), Quit comes roughly 30 to 31 frames after Confirm, on the first frame where
        /// elapsed passes 0.5.
        /// </summary>
        public float waitSeconds = 0.5f;

        public enum ExitAppStatus
        {
            Default = 0,
            Confirm,
        }

        ExitAppStatus exitAppState;

        float startTime;

        float elapsed;

        void Awake()
        {
            foreach (GameObject element in uiElements)
            {
                var button = element.GetComponent<Button>();
                if (null != button)
                {
                    button.enabled = true;
                }

                var pointerEvent = element.GetComponent<PointerEvent>();
                if (null != pointerEvent)
                {
                    pointerEvent.enabled = true;
                }

                var hoverEvent = element.GetComponent<UIHoverEvent>();
                if (null != hoverEvent)
                {
                    hoverEvent.enabled = true;
                }

                var eventTrigger = element.GetComponent<EventTrigger>();
                if (null != eventTrigger)
                {
                    eventTrigger.enabled = true;
                }
            }

            exitAppState = ExitAppStatus.Default;
        }

        public void Confirm()
        {
            // Only the first call acts; calls made while already confirming change nothing, so the
            // components are disabled once.
            if (ExitAppStatus.Default == exitAppState)
            {
                exitAppState = ExitAppStatus.Confirm;

                foreach (GameObject element in uiElements)
                {
                    var button = element.GetComponent<Button>();
                    if (null != button)
                    {
                        button.enabled = false;
                    }

                    var pointerEvent = element.GetComponent<PointerEvent>();
                    if (null != pointerEvent)
                    {
                        pointerEvent.enabled = false;
                    }

                    var hoverEvent = element.GetComponent<UIHoverEvent>();
                    if (null != hoverEvent)
                    {
                        hoverEvent.enabled = false;
                    }

                    var eventTrigger = element.GetComponent<EventTrigger>();
                    if (null != eventTrigger)
                    {
                        eventTrigger.enabled = false;
                    }
                }
            }
        }

        void Update()
        {
            if (exitAppState == ExitAppStatus.Confirm)
            {
                // Unscaled time keeps the countdown running even when Time.timeScale is zero.
                elapsed += Time.unscaledDeltaTime;

                if (elapsed > waitSeconds)
                {
                    Exit();
                }
            }
        }

        void Exit()
        {
            Application.Quit();
        }
    }
}
