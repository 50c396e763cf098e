/*
 * An EventSystem input module that turns VR pointer activity into Unity UI events. Callers such as
 * the drag system reach it through the lazily found Instance and hand over a VRPointerData. Each
 * call stores that object and fires one event on the target with a single reused PointerEventData.
 * Process, run by the EventSystem, copies the stored pointer data into that PointerEventData, so
 * an event carries the values copied on the last Process, not those of the object just passed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.XR;

namespace telnotia
{
    public class VRInputModule : BaseInputModule
    {
        static VRInputModule _instance;

        /// <summary>
        /// Found on first use and cached; while no module exists in the scene it returns null and
        /// searches again on each access.
        /// </summary>
        public static VRInputModule Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<VRInputModule>();
                }
                return _instance;
            }

        }
        PointerEventData pointerEventData;
        VRPointerData vrPointerData;
        protected override void Start()
        {
            // Without XR the module disables itself before creating its event data.
            if (false == XRSettings.enabled)
            {
                this.enabled = false;
                return;
            }
            pointerEventData = new PointerEventData(eventSystem);
            // Placeholder until a caller supplies its own pointer data.
            vrPointerData = new VRPointerData();
        }

        public override void Process()
        {
            UpdatePointerData(vrPointerData);
        }
        public void HoverBegin(GameObject gameObject, VRPointerData pointerData)
        {
            vrPointerData = pointerData;
            ExecuteEvents.Execute(gameObject, pointerEventData, ExecuteEvents.pointerEnterHandler);
        }
        public void HoverEnd(GameObject gameObject, VRPointerData pointerData)
        {
            vrPointerData = pointerData;
            ExecuteEvents.Execute(gameObject, pointerEventData, ExecuteEvents.pointerExitHandler);
        }
        public void PointerClick(GameObject gameObject, VRPointerData pointerData)
        {
            vrPointerData = pointerData;
            ExecuteEvents.Execute(gameObject, pointerEventData, ExecuteEvents.pointerClickHandler);
        }
        public void PointerDown(GameObject gameObject, VRPointerData pointerData)
        {
            vrPointerData = pointerData;
            ExecuteEvents.Execute(gameObject, pointerEventData, ExecuteEvents.pointerDownHandler);
        }
        public void PointerUp(GameObject gameObject, VRPointerData pointerData)
        {
            vrPointerData = pointerData;
            ExecuteEvents.Execute(gameObject, pointerEventData, ExecuteEvents.pointerUpHandler);
        }

        /// <summary>
        /// Drag events call the DragEvent component directly instead of going through
        /// ExecuteEvents, so only that component receives them.
        /// </summary>
        public void DragBegin(DragEvent dragObject, VRPointerData pointerData)
        {
            vrPointerData = pointerData;
            dragObject.OnBeginDrag(pointerEventData);
        }
        public void Drag(DragEvent dragObject, VRPointerData pointerData)
        {
            vrPointerData = pointerData;
            dragObject.OnDrag(pointerEventData);
        }
        public void DragEnd(DragEvent dragObject, VRPointerData pointerData)
        {
            vrPointerData = pointerData;
            dragObject.OnEndDrag(pointerEventData);
        }

        public void Deselect(GameObject gameObject, VRPointerData pointerData)
        {
            vrPointerData = pointerData;
            ExecuteEvents.Execute(gameObject, pointerEventData, ExecuteEvents.deselectHandler);
        }
        public void Selected(GameObject gameObject, VRPointerData pointerData)
        {
            vrPointerData = pointerData;
            ExecuteEvents.Execute(gameObject, pointerEventData, ExecuteEvents.selectHandler);
        }
        public void Cancel(GameObject gameObject, VRPointerData pointerData)
        {
            vrPointerData = pointerData;
            ExecuteEvents.Execute(gameObject, pointerEventData, ExecuteEvents.cancelHandler);
        }

        void UpdatePointerData(VRPointerData pointerData)
        {
            pointerEventData.position = pointerData.position;
            pointerEventData.pressPosition = pointerData.pressPosition;
            // Only the direction of the movement is passed on as delta; its length is dropped.
            pointerEventData.delta = pointerData.deltaPosition.normalized;
            pointerEventData.dragging = pointerData.isDragging;
            pointerEventData.pointerPress = pointerData.pointerClick;
            // A null drag target leaves the previous pointerDrag in place.
            if (null != pointerData.pointerDrag)
            {
                pointerEventData.pointerDrag = pointerData.pointerDrag.gameObject;
            }
            pointerEventData.selectedObject = pointerData.pointerSelected;
        }
    }
}
