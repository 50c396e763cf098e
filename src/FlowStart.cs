/*
 * Head node of a flow, found through DataHolder by flow name or by its active flag. Processing it
 * publishes assembleName through the static onUpdateProcessName and switches each of
 * visibleObjects on when assemblyType is Disassemble, or off for any other state, then completes.
 * FastProcess makes the same changes without touching completion. ReverseUnits builds this node's
 * object array and option array as a reversed copy of another start node's arrays.
 */
using System;
using UnityEngine;

namespace telnotia
{
    public class FlowStart : Node
    {
        [HideInInspector]
        public GameObject[] visibleObjects = new GameObject[0];

        [HideInInspector]
        public ModularCommonUI.SlotItem[] optionUnits = new ModularCommonUI.SlotItem[0];

        [HideInInspector]
        public string flowName;

        public Action<Node> onClickCopyFlow;
        public static Action<string> onUpdateProcessName;

        [HideInInspector]
        public UICommandState.ProcessState assemblyType;

        [HideInInspector]
        public string assembleName;

        [HideInInspector]
        public bool showArray;

        [HideInInspector]
        public int arraySize;

        [HideInInspector]
        public Vector2 scrollPos;

        [HideInInspector]
        public bool active;

        [HideInInspector]
        public bool useReverse;

        public override void Initialize(int id, Vector2 position, object nodeType, ConnectionInternal.ConnectionType connectionType, Vector2 bound, int labelWidth, Color color)
        {
        }

        /// <summary>
        /// Copies the first length entries of source's visibleObjects and optionUnits into this
        /// node's arrays, resized to length, and reverses them. For example, source objects [A, B,
        /// C] with length 2 give [B, A]. length must not exceed either source array, or Array.Copy
        /// throws.
        /// </summary>
        public void ReverseUnits(FlowStart source, FlowStart target, int length)
        {
            // 1. reverse visibleObjects
            arraySize = length;
            Array.Resize<GameObject>(ref this.visibleObjects, length);
            Array.Copy(source.visibleObjects, this.visibleObjects, length);
            Array.Reverse(this.visibleObjects);

            // 2. reverse optionUnits
            Array.Resize<ModularCommonUI.SlotItem>(ref optionUnits, length);
            Array.Copy(source.optionUnits, optionUnits, length);
            Array.Reverse(optionUnits);
        }

        protected override void DrawProperties()
        {
        }

        public override void PostGUIArea(float zoomScale)
        {
        }

        public override void Reinit()
        {
            base.Reinit();
        }

        public override void Process()
        {
            if (IsCompleted) return;

            if (onUpdateProcessName != null) onUpdateProcessName(assembleName);

            foreach (GameObject visibleObject in visibleObjects)
            {
                if (visibleObject == null) continue;
                visibleObject.SetActive(assemblyType == UICommandState.ProcessState.Disassemble);
            }

            IsCompleted = true;
        }

        /// <summary>
        /// Has no IsCompleted guard, so every call reapplies the name and the visibility.
        /// </summary>
        public override void FastProcess()
        {
            if (onUpdateProcessName != null) onUpdateProcessName(assembleName);

            foreach (GameObject visibleObject in visibleObjects)
            {
                if (visibleObject == null) continue;
                visibleObject.SetActive(assemblyType == UICommandState.ProcessState.Disassemble);
            }
        }

        public void SetOptionInfo()
        {
            Debug.Log("FlowStart> SetOptionInfo");
        }

        public void SetSliderInfo()
        {
            Debug.Log("FlowStart> SetSliderInfo");
        }

        protected override void ProcessContextMenu()
        {
        }

        /// <summary>
        /// Passes this node to the onClickCopyFlow callback when one is set.
        /// </summary>
        private void OnClickCopyFlow()
        {
            if (onClickCopyFlow != null) onClickCopyFlow(this);
        }
    }
}
