// Stand-in for the SteamVR plug-in (Valve.VR): a device. Action sets and boolean / vector2
// actions are looked up by name; their states per hand are set by the host.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valve.VR
{
    public enum SteamVR_Input_Sources { Any = 0, LeftHand = 1, RightHand = 2 }

    public class SteamVR_Action_Boolean
    {
        readonly Dictionary<SteamVR_Input_Sources, bool> state = new Dictionary<SteamVR_Input_Sources, bool>();
        readonly Dictionary<SteamVR_Input_Sources, int> changedAt = new Dictionary<SteamVR_Input_Sources, int>();

        /// <summary>Host: press or release on one hand; down / up last for the next frame.</summary>
        public void SetState(SteamVR_Input_Sources hand, bool pressed)
        {
            if (Get(state, hand) == pressed) return;
            state[hand] = pressed;
            changedAt[hand] = Time.frameCount + 1;
        }
        static bool Get(Dictionary<SteamVR_Input_Sources, bool> d, SteamVR_Input_Sources s) => d.TryGetValue(s, out var v) && v;
        bool Changed(SteamVR_Input_Sources s) => changedAt.TryGetValue(s, out var f) && f == Time.frameCount;
        bool Any(Func<SteamVR_Input_Sources, bool> f) => f(SteamVR_Input_Sources.LeftHand) || f(SteamVR_Input_Sources.RightHand);

        public bool GetState(SteamVR_Input_Sources inputSource) =>
            inputSource == SteamVR_Input_Sources.Any ? Any(GetState) : Get(state, inputSource);
        public bool GetStateDown(SteamVR_Input_Sources inputSource) =>
            inputSource == SteamVR_Input_Sources.Any ? Any(GetStateDown) : Get(state, inputSource) && Changed(inputSource);
        public bool GetStateUp(SteamVR_Input_Sources inputSource) =>
            inputSource == SteamVR_Input_Sources.Any ? Any(GetStateUp) : !Get(state, inputSource) && Changed(inputSource);
    }

    public class SteamVR_Action_Vector2
    {
        readonly Dictionary<SteamVR_Input_Sources, Vector2> axis = new Dictionary<SteamVR_Input_Sources, Vector2>();
        /// <summary>Host: the pad position on one hand.</summary>
        public void SetAxis(SteamVR_Input_Sources hand, Vector2 value) => axis[hand] = value;
        public Vector2 GetAxis(SteamVR_Input_Sources inputSource) => axis.TryGetValue(inputSource, out var v) ? v : Vector2.zero;
    }

    public class SteamVR_ActionSet
    {
        internal bool active;
        /// <summary>
        /// The source, priority and disableAllOtherActionSets arguments are ignored here and only a
        /// flag is set, whereas SteamVR deactivates the other action sets when
        /// disableAllOtherActionSets is true.
        /// </summary>
        public void Activate(SteamVR_Input_Sources activateForSource = SteamVR_Input_Sources.Any, int priority = 0, bool disableAllOtherActionSets = false) => active = true;
    }

    public partial class SteamVR_Input
    {
        static readonly Dictionary<string, SteamVR_ActionSet> sets = new Dictionary<string, SteamVR_ActionSet>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, SteamVR_Action_Boolean> booleans = new Dictionary<string, SteamVR_Action_Boolean>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, SteamVR_Action_Vector2> vectors = new Dictionary<string, SteamVR_Action_Vector2>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The set is looked up without regard to case even when caseSensitive is true, unlike
        /// SteamVR, which then matches the name exactly.
        /// </summary>
        public static SteamVR_ActionSet GetActionSet(string actionSetName, bool caseSensitive = false, bool returnNulls = false)
        {
            if (!sets.TryGetValue(actionSetName, out var s)) sets[actionSetName] = s = new SteamVR_ActionSet();
            return s;
        }
        public static SteamVR_Action_Boolean GetBooleanAction(string actionSetName, string actionName, bool caseSensitive = false)
        {
            string path = "/actions/" + actionSetName + "/in/" + actionName;
            if (!booleans.TryGetValue(path, out var a)) booleans[path] = a = new SteamVR_Action_Boolean();
            return a;
        }
        public static SteamVR_Action_Vector2 GetVector2Action(string actionSetName, string actionName, bool caseSensitive = false)
        {
            string path = "/actions/" + actionSetName + "/in/" + actionName;
            if (!vectors.TryGetValue(path, out var a)) vectors[path] = a = new SteamVR_Action_Vector2();
            return a;
        }
    }

    /// <summary>
    /// This stub only holds which hand it follows and never moves its transform, whereas SteamVR's
    /// pose behaviour updates the transform from the tracked controller.
    /// </summary>
    public class SteamVR_Behaviour_Pose : MonoBehaviour { public SteamVR_Input_Sources inputSource; }
    /// <summary>The controller's model: loaded (attach points ready) in the first frame its controller is active.</summary>
    public class SteamVR_RenderModel : MonoBehaviour
    {
        public bool initializedAttachPoints;
        void Update() => initializedAttachPoints = true;
    }
}
