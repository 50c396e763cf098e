/*
 * Turns touch, VR controller and mouse input into orbit, pan and zoom changes on the inherited
 * OrbitalCamera, then lets the base LateUpdate ease the camera to the new pose in the same frame.
 * Nothing runs, not even the base easing, until OnInterrupted marks the intro as finished, and
 * input is read only while Interactable is true. Touch takes priority, then VR when XR is enabled,
 * otherwise the mouse. Every mode records pointers in the shared inputElements slots, whose
 * deltaPos values drive SetRotate, offset and SetZoom.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.XR;
using System.Collections;

namespace telnotia
{
    public class OrbitalCameraController : OrbitalCamera
    {
        public float dragRotSpeed = 1f;
        public float dragPanSpeed = 0.03f;
        public float mouseZoomAccel = 15f;
        public float touchZoomAccel = 0.05f;

        /// <summary>
        /// Indexes into inputElements: slot 0 drives rotation and slot 1 panning, whatever device
        /// fills them.
        /// </summary>
        private const int Left = 0;
        private const int Right = 1;

        protected bool isIntroCameraCompleted;

        public void OnInterrupted(bool use, bool interrupted)
        {
            if (!use || interrupted)
            {
                isIntroCameraCompleted = true;
            }
        }

        protected override void LateUpdate()
        {
            if (!isIntroCameraCompleted)
            {
                // Returning before base.LateUpdate leaves the camera to IntroCamera during the
                // flyover.
                return;
            }

            if (interactable)
            {
                if (1 <= Input.touchCount)
                {
                    HandleTouch();
                }
                else
                {
                    if (XRSettings.enabled)
                    {
                        HandleController();
                    }
                    else
                    {
                        HandleMouse();
                    }
                }
            }

            base.LateUpdate();
        }
        private void HandleController()
        {
            VRRotationMode();
            VRPanningMode();
            VRZoomingMode();
        }

        /// <summary>
        /// Right grip zooms in and left grip zooms out; if both are held the left wins, and with
        /// the default accel each frame passes 1.5 to SetZoom.
        /// </summary>
        private void VRZoomingMode()
        {
            float zoom = 0;
            if (VRInput.VRKeyState(VRInput.VRKeyCode.Grip, Valve.VR.SteamVR_Input_Sources.RightHand))
            {
                zoom = 0.1f;
            }
            if (VRInput.VRKeyState(VRInput.VRKeyCode.Grip, Valve.VR.SteamVR_Input_Sources.LeftHand))
            {
                zoom = -0.1f;
            }

            if (zoom != 0)
            {
                SetZoom(zoom * mouseZoomAccel);
            }
        }
        /// <summary>
        /// Maps the right-hand pad into slot Left and skips itself while panning holds slot Right,
        /// so rotating and panning never run together.
        /// </summary>
        private void VRRotationMode()
        {
            if (inputElements[Right].on)
            {
                return;
            }

            if (VRInput.VRKeyState(VRInput.VRKeyCode.PadTouch, Valve.VR.SteamVR_Input_Sources.RightHand) && !inputElements[Left].on)
            {
                inputElements[Left].Pressed(VRInput.VRKeyPosition(VRInput.VRKeyCode.PadPosition, Valve.VR.SteamVR_Input_Sources.RightHand));
            }
            if (VRInput.VRKeyState(VRInput.VRKeyCode.PadTouch, Valve.VR.SteamVR_Input_Sources.RightHand))
            {
                // Valve pads report an absolute position, so the delta is finger motion. Oculus
                // sticks report deflection, which is added to the last position so the delta
                // equals the deflection; e.g. a stick held at (0.5, 0) rotates by 0.5 per frame.
                // Other device types leave pos at zero.
                Vector2 pos = new Vector2(0, 0);
                switch (VRManager.deviceType)
                {
                    case VRManager.DeviceType.Vive:
                        pos = VRInput.VRKeyPosition(VRInput.VRKeyCode.PadPosition, Valve.VR.SteamVR_Input_Sources.RightHand);
                        break;
                    case VRManager.DeviceType.Oculus:
                        pos = (Vector2)inputElements[Left].updatePos + VRInput.VRKeyPosition(VRInput.VRKeyCode.PadPosition, Valve.VR.SteamVR_Input_Sources.RightHand);
                        break;
                }
                inputElements[Left].UpdateDelta(pos);
            }
            if (!VRInput.VRKeyState(VRInput.VRKeyCode.PadTouch, Valve.VR.SteamVR_Input_Sources.RightHand) && inputElements[Left].on)
            {
                inputElements[Left].Released(VRInput.VRKeyPosition(VRInput.VRKeyCode.PadPosition, Valve.VR.SteamVR_Input_Sources.RightHand));
            }
            if (inputElements[Left].on)
            {
                // Scales the pad delta to a usable rotation; an unlisted device type stays 0 and
                // does not rotate.
                float magnitudeConst = 0;
                        
                switch (VRManager.deviceType)
                {
                    case VRManager.DeviceType.Vive:
                        magnitudeConst = 100.0f;
                        break;
                    case VRManager.DeviceType.Oculus:
                        magnitudeConst = 5.0f;
                        break;
                }

                SetRotate(inputElements[Left].deltaPos.x * dragRotSpeed * magnitudeConst, inputElements[Left].deltaPos.y * dragRotSpeed * magnitudeConst);
            }
        }

        /// <summary>
        /// Mirror of the rotation mode: the left-hand pad fills slot Right and moves offset, scaled
        /// by the zoom curve so panning slows as the camera comes closer.
        /// </summary>
        private void VRPanningMode()
        {
            if(inputElements[Left].on)
            {
                return;
            }

            if(VRInput.VRKeyState(VRInput.VRKeyCode.PadTouch, Valve.VR.SteamVR_Input_Sources.LeftHand)&&!inputElements[Right].on)
            {
                inputElements[Right].Pressed(VRInput.VRKeyPosition(VRInput.VRKeyCode.PadPosition, Valve.VR.SteamVR_Input_Sources.LeftHand));
            }
            if (VRInput.VRKeyState(VRInput.VRKeyCode.PadTouch, Valve.VR.SteamVR_Input_Sources.LeftHand))
            {
                Vector2 pos = new Vector2(0, 0);
                switch (VRManager.deviceType)
                {
                    case VRManager.DeviceType.Vive:
                        pos = VRInput.VRKeyPosition(VRInput.VRKeyCode.PadPosition,Valve.VR.SteamVR_Input_Sources.LeftHand);
                        break;
                    case VRManager.DeviceType.Oculus:
                        pos = (Vector2)inputElements[Right].updatePos + VRInput.VRKeyPosition(VRInput.VRKeyCode.PadPosition, Valve.VR.SteamVR_Input_Sources.LeftHand);
                        break;
                }
                inputElements[Right].UpdateDelta(pos);
            }
            if(!VRInput.VRKeyState(VRInput.VRKeyCode.PadTouch, Valve.VR.SteamVR_Input_Sources.LeftHand)&&inputElements[Right].on)
            {
                inputElements[Right].Released(VRInput.VRKeyPosition(VRInput.VRKeyCode.PadPosition,Valve.VR.SteamVR_Input_Sources.LeftHand));
            }
            if(inputElements[Right].on)
            {
                float zoomVal = 0;

                switch (VRManager.deviceType)
                {
                    case VRManager.DeviceType.Vive:
                        zoomVal = GetZoomCurve() * 100.0f;
                        break;
                    case VRManager.DeviceType.Oculus:
                        zoomVal = GetZoomCurve() * 5.0f;
                        break;
                }
                // Negated so the scene follows the finger instead of moving against it.
                offset.x += -inputElements[Right].deltaPos.x * dragPanSpeed * zoomVal;
                offset.y += -inputElements[Right].deltaPos.y * dragPanSpeed * zoomVal;
            }
        }

        private void HandleMouse()
        {
            // Mouse button i fills slot i: 0 left, 1 right, 2 middle; holding a button without
            // moving gives a zero delta.
            for (int i = 0; i < 3; i++)
            {
                InputElement ie = inputElements[i];
            
                if (Input.GetMouseButtonDown(i))
                {
                    ie.Pressed(Input.mousePosition);
                }
                else if (Input.GetMouseButton(i))
                {
                    ie.UpdateDelta(Input.mousePosition);
                }
                else if (Input.GetMouseButtonUp(i))
                {
                    ie.Released(Input.mousePosition);
                }
            }

            // Left drag rotates and wins over a simultaneous right drag, which pans.
            if (inputElements[Left].on)
            {
                SetRotate(inputElements[Left].deltaPos.x * dragRotSpeed, inputElements[Left].deltaPos.y * dragRotSpeed);
            }
            else if (inputElements[Right].on)
            {
                float zoomVal = GetZoomCurve();
                offset.x += -inputElements[Right].deltaPos.x * dragPanSpeed * zoomVal;
                offset.y += -inputElements[Right].deltaPos.y * dragPanSpeed * zoomVal;
            }

            float axis = Input.GetAxis("Mouse ScrollWheel");
            if (axis != 0)
            {
                SetZoom(axis * mouseZoomAccel);
            }
        }

        /// <summary>
        /// Tracks one pointer: where it was pressed, its latest and previous positions, and the
        /// movement between the last two UpdateDelta calls; e.g. prevPos (100,50) and a new
        /// position (110,45) give deltaPos (10,-5).
        /// </summary>
        public class InputElement
        {
            public bool on;
            public Vector3 pressedPos;
            public Vector3 updatePos;
            public Vector3 prevPos;
            public Vector3 deltaPos;
            public void Pressed(Vector3 pos)
            {
                on = true;
                pressedPos = updatePos = prevPos = pos;
                deltaPos = Vector3.zero;
            }
            public void UpdateDelta(Vector3 pos)
            {
                updatePos = pos;
                deltaPos = updatePos - prevPos;
                prevPos = updatePos;
            }
            public void Released(Vector3 pos)
            {
                on = false;
                updatePos = pos;
            }
        }
        /// <summary>
        /// One slot per mouse button; touch and VR use only the first two. They are created in
        /// Awake, so they exist before any LateUpdate.
        /// </summary>
        InputElement[] inputElements = new InputElement[3];

        void Awake()
        {
            for (int i = 0; i < 3; i++)
            {
                inputElements[i] = new InputElement();
            }
        }

        /// <summary>
        /// Handle to the running pinch coroutine, null when none runs, so the pinch is started once
        /// and stopped when the finger count changes.
        /// </summary>
        Coroutine co_touchScale;
        void HandleTouch()
        {
            if (Input.touchCount==0)
            {
                return;
            }

            // Only fingers 0 and 1 are tracked; the loop stops at the first higher finger id.
            foreach(var touch in Input.touches)
            {
                if (touch.fingerId >= 2)
                {
                    break;
                }

                if (touch.phase == TouchPhase.Began)
                {
                    inputElements[touch.fingerId].Pressed(touch.position);
                }
                else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                {
                    inputElements[touch.fingerId].UpdateDelta(touch.position);
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    inputElements[touch.fingerId].Released(touch.position);
                }
            }

            // Counts held slots: exactly two starts the pinch, one rotates by the held slot's delta, and
            // any count other than two stops a running pinch.
            int heldCount = 0;
            foreach (var element in inputElements)
            {
                if (element.on) heldCount++;
            }

            if (heldCount == 2)
            {
                if (co_touchScale == null)
                {
                    co_touchScale = StartCoroutine(TouchScaleCoroutine());
                }
            }
            else
            {
                //OnePad
                if(heldCount == 1)
                {
                    InputElement held = inputElements[Left].on ? inputElements[Left] : inputElements[Right];
                    SetRotate(held.deltaPos.x * dragRotSpeed, held.deltaPos.y * dragRotSpeed);
                }

                if (co_touchScale != null)
                {
                    StopCoroutine(co_touchScale);
                    co_touchScale = null;
                }
            }
        }

        /// <summary>
        /// While both fingers stay down, the change in their spacing zooms and the shift of their
        /// midpoint pans, once per frame. E.g. a spacing going from 200 to 220 pixels gives
        /// SetZoom(20 × 0.05 = 1), moving closer. The first midpoint comes from the press
        /// positions, so the first frame also applies any drift since the presses. When the loop
        /// ends on its own, every slot is cleared.
        /// </summary>
        IEnumerator TouchScaleCoroutine()
        {
            Vector3 deltaPos = Vector3.zero;

            InputElement left = inputElements[Left];
            InputElement right = inputElements[Right];
            if (left.on && right.on)
            {
                Vector3 f = left.updatePos - right.updatePos;
                float prev_dist = f.magnitude;
                Vector3 prev_pos = (left.pressedPos + right.pressedPos) * 0.5f;

                while (left.on && right.on)
                {
                    f = left.updatePos - right.updatePos;
                    float dist = f.magnitude;
                    float delta = dist - prev_dist;
                    prev_dist = dist;

                    f = (left.updatePos + right.updatePos) * 0.5f;
                    deltaPos = f - prev_pos;
                    prev_pos = f;

                    float zoomVal = GetZoomCurve(); 
                    offset.x += -deltaPos.x * dragPanSpeed * zoomVal;
                    offset.y += -deltaPos.y * dragPanSpeed * zoomVal;
                    SetZoom(delta * touchZoomAccel);

                    yield return null;
                }
            }

            foreach(var element in inputElements)
            {
                element.on = false;
            }
        }
    }
}
