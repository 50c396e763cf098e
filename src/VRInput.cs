/*
 * Holds SteamVR input actions in static fields and answers button and trackpad queries for a
 * chosen input source. initialize, given a device type, activates the default action set and looks
 * up each action by name. The static VRKeyDown, VRKeyUp, VRKeyState and VRKeyPosition then map a
 * VRKeyCode to the matching action. Because the fields are static, every caller shares the same
 * bindings, and a query made before initialize finds its field unset.
 */
using UnityEngine;
using Valve.VR;

namespace telnotia
{
    public class VRInput : MonoBehaviour
    {
        /// <summary>
        /// End is a count marker. PadPosition is read only through VRKeyPosition; the button
        /// queries return false for it and for End.
        /// </summary>
        public enum VRKeyCode { Grip = 0, Trigger, Menu, PadTouch, PadPosition, PadTopPress, PadBottomPress, PadRightPress, PadLeftPress, End }

        /// <summary>
        /// Static but written by an instance method, so the last initialize call decides the
        /// bindings for every caller.
        /// </summary>
        public static SteamVR_ActionSet currentActionSet;

        /// <summary>
        /// Bound to the action named Grip; VRKeyCode.Grip reads it.
        /// </summary>
        public static SteamVR_Action_Boolean zoomAction;
        public static SteamVR_Action_Boolean triggerAction;
        public static SteamVR_Action_Boolean menuAction;
        public static SteamVR_Action_Boolean padTouchAction;
        public static SteamVR_Action_Boolean padTopPressAction;
        public static SteamVR_Action_Boolean padBottomPressAction;
        public static SteamVR_Action_Boolean padLeftPressAction;
        public static SteamVR_Action_Boolean padRightPressAction;

        public static SteamVR_Action_Vector2 padPosition;

        /// <summary>
        /// Vive binds every action, including the four trackpad-direction presses from the vive
        /// action set. Oculus binds only the default-set actions and leaves the press fields as
        /// they were, and any other device type changes nothing.
        /// </summary>
        public void initialize(VRManager.DeviceType eDeviceType)
        {
            switch (eDeviceType)
            {
                case VRManager.DeviceType.Vive:
                    {
                        currentActionSet = SteamVR_Input.GetActionSet("default");
                        currentActionSet.Activate();

                        zoomAction = SteamVR_Input.GetBooleanAction("default", "Grip");
                        triggerAction = SteamVR_Input.GetBooleanAction("default", "Trigger");
                        menuAction = SteamVR_Input.GetBooleanAction("default", "Menu");
                        padTouchAction = SteamVR_Input.GetBooleanAction("default", "PadTouch");
                        padPosition = SteamVR_Input.GetVector2Action("default", "PadPosition");
                        padTopPressAction = SteamVR_Input.GetBooleanAction("vive", "TrackpadToppress");
                        padBottomPressAction = SteamVR_Input.GetBooleanAction("vive", "TrackpadBottompress");
                        padLeftPressAction = SteamVR_Input.GetBooleanAction("vive", "TrackpadLeftpress");
                        padRightPressAction = SteamVR_Input.GetBooleanAction("vive", "TrackpadRightpress");
                    }
                    break;
                case VRManager.DeviceType.Oculus:
                    {
                        currentActionSet = SteamVR_Input.GetActionSet("default");
                        currentActionSet.Activate();

                        zoomAction = SteamVR_Input.GetBooleanAction("default", "Grip");
                        triggerAction = SteamVR_Input.GetBooleanAction("default", "Trigger");
                        menuAction = SteamVR_Input.GetBooleanAction("default", "Menu");
                        padTouchAction = SteamVR_Input.GetBooleanAction("default", "PadTouch");
                        padPosition = SteamVR_Input.GetVector2Action("default", "PadPosition");
                    }
                    break;
            }
        }
        /// <summary>
        /// True only on the frame the action went from released to pressed on the given source, as
        /// SteamVR's GetStateDown reports.
        /// </summary>
        public static bool VRKeyDown(VRKeyCode keycode, SteamVR_Input_Sources InputSources)
        {
            switch (keycode)
            {
                case VRKeyCode.Grip: { return zoomAction.GetStateDown(InputSources); }
                case VRKeyCode.Trigger: { return triggerAction.GetStateDown(InputSources); }
                case VRKeyCode.Menu: { return menuAction.GetStateDown(InputSources); }
                case VRKeyCode.PadTouch: { return padTouchAction.GetStateDown(InputSources); }
                case VRKeyCode.PadTopPress: { return padTopPressAction.GetStateDown(InputSources); }
                case VRKeyCode.PadBottomPress: { return padBottomPressAction.GetStateDown(InputSources); }
                case VRKeyCode.PadLeftPress: { return padLeftPressAction.GetStateDown(InputSources); }
                case VRKeyCode.PadRightPress: { return padRightPressAction.GetStateDown(InputSources); }
            }
            return false;
        }
        /// <summary>
        /// The release counterpart of VRKeyDown, true only on the frame the action was let go.
        /// </summary>
        public static bool VRKeyUp(VRKeyCode keycode, SteamVR_Input_Sources InputSources)
        {
            switch (keycode)
            {
                case VRKeyCode.Grip: { return zoomAction.GetStateUp(InputSources); }
                case VRKeyCode.Trigger: { return triggerAction.GetStateUp(InputSources); }
                case VRKeyCode.Menu: { return menuAction.GetStateUp(InputSources); }
                case VRKeyCode.PadTouch: { return padTouchAction.GetStateUp(InputSources); }
                case VRKeyCode.PadTopPress: { return padTopPressAction.GetStateUp(InputSources); }
                case VRKeyCode.PadBottomPress: { return padBottomPressAction.GetStateUp(InputSources); }
                case VRKeyCode.PadLeftPress: { return padLeftPressAction.GetStateUp(InputSources); }
                case VRKeyCode.PadRightPress: { return padRightPressAction.GetStateUp(InputSources); }
            }
            return false;
        }
        /// <summary>
        /// Current held state, true on every frame the action stays pressed.
        /// </summary>
        public static bool VRKeyState(VRKeyCode keycode, SteamVR_Input_Sources InputSources)
        {
            switch (keycode)
            {
                case VRKeyCode.Grip: { return zoomAction.GetState(InputSources); }
                case VRKeyCode.Trigger: { return triggerAction.GetState(InputSources); }
                case VRKeyCode.Menu: { return menuAction.GetState(InputSources); }
                case VRKeyCode.PadTouch: { return padTouchAction.GetState(InputSources); }
                case VRKeyCode.PadTopPress: { return padTopPressAction.GetState(InputSources); }
                case VRKeyCode.PadBottomPress: { return padBottomPressAction.GetState(InputSources); }
                case VRKeyCode.PadLeftPress: { return padLeftPressAction.GetState(InputSources); }
                case VRKeyCode.PadRightPress: { return padRightPressAction.GetState(InputSources); }
            }
            return false;
        }
        /// <summary>
        /// Only PadPosition has an axis; every other code yields Vector2.zero.
        /// </summary>
        public static Vector2 VRKeyPosition(VRKeyCode keycode, SteamVR_Input_Sources InputSources)
        {
            switch (keycode)
            {
                case VRKeyCode.PadPosition: { return padPosition.GetAxis(InputSources); }
            }
            return Vector2.zero;
        }
    }
}
