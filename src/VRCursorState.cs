/*
 * Gives a UI cursor image visual feedback. Pointer enter, exit, down and up events swap its color
 * and scale between default, hover and press values. cursorState holds the last event, so hover
 * enter and exit are ignored while the pointer is pressed. Targets carrying a BlockingMask are
 * ignored for enter and exit. Start captures the image's own color and scale as the defaults, and
 * disables the component if there is no Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace telnotia
{
        public class VRCursorState : MonoBehaviour 
        {
                /// <summary>
                /// Only Down is ever tested; the other values just record the last event.
                /// </summary>
                enum CursorState {
                        Enter		= 0,
                        Exit		= 1,
                        Up			= 2,
                        Down		= 3,
                }

                [Header("Hover Info")]
                public Color hoverColor = Color.green;
                public Vector3 hoverScale = Vector3.one;

                [Header("Press Info")]
                public Color pressColor = Color.blue;
                public Vector3 pressScale = Vector3.one;

                /// <summary>
                /// These starting values are replaced in Start by the image color and transform
                /// scale.
                /// </summary>
                Color				defaultColor = Color.red;
                Vector3				defaultScale = Vector3.one;
                CursorState			cursorState;
                Image				cursorImage;

                void Start ()
                {
                        cursorImage = GetComponent<Image>();
                        if (null == cursorImage) {
                                // With no Image the component disables itself, and the placeholder
                                // defaults are kept.
                                enabled = false;
                                return;
                        }

                        defaultColor = cursorImage.color;
                        defaultScale = transform.localScale;
                }

                public void OnPointerEnter(PointerEventArgs eventArgs) {

                        BlockingMask mask = eventArgs.target.GetComponent<BlockingMask>();
                        // A target with a BlockingMask leaves the cursor unchanged.
                        if (null != mask) return;

                        // While pressed, hover changes are ignored, so the press look stays until
                        // OnPointerUp.
                        if (cursorState == CursorState.Down) return;

                        cursorImage.color = hoverColor;
                        transform.localScale = hoverScale;

                        cursorState = CursorState.Enter;
                }

                public void OnPointerExit(PointerEventArgs eventArgs) {

                        BlockingMask mask = eventArgs.target.GetComponent<BlockingMask>();
                        if (null != mask) return;

                        if (cursorState == CursorState.Down) return;

                        cursorImage.color = defaultColor;
                        transform.localScale = defaultScale;

                        cursorState = CursorState.Exit;
                }


                /// <summary>
                /// The press look applies regardless of BlockingMask or the current state.
                /// </summary>
                public void OnPointerDown(PointerEventArgs eventArgs) {
                        cursorImage.color = pressColor;
                        transform.localScale = pressScale;

                        cursorState = CursorState.Down;
                }

                public void OnPointerUp(PointerEventArgs eventArgs) {
                        // Release returns to the default look, not the hover look, even if the
                        // pointer is still over a target.
                        cursorImage.color = defaultColor;
                        transform.localScale = defaultScale;

                        cursorState = CursorState.Up;
                }

        }
}
