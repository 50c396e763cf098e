using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace telnotia
{
    public class VRPointerData
    {
        /// <summary>
        /// Current pointer postion
        /// </summary>
        public Vector3 position = Vector3.zero;

        /// <summary>
        /// Press position
        /// </summary>
        public Vector3 pressPosition = Vector3.zero;

        /// <summary>
        /// Delta position
        /// </summary>
        public Vector3 deltaPosition = Vector3.zero;

        /// <summary>
        /// hover object list
        /// </summary>
        public List<GameObject> hoveredList;
        /// <summary>
        /// pointer enter object
        /// </summary>
        public GameObject pointerEnter;

        /// <summary>
        /// pointer click object
        /// </summary>
        public GameObject pointerClick;

        /// <summary>
        /// pointer press object
        /// </summary>
        public GameObject pointerPress;

        /// <summary>
        /// pointer select object
        /// </summary>
        public GameObject pointerSelected;

        /// <summary>
        /// Check VRDragSystem variables
        /// </summary>
        public VRDragSystem pointerDrag;

        /// <summary>
        /// Now pointer moving
        /// </summary>
        public bool isMoving;

        /// <summary>
        /// Now pointer dragging
        /// </summary>
        public bool isDragging;

        /// <summary>
        /// use for begin drag event
        /// </summary>
        public bool isBeginDrag;

        /// <summary>
        /// A certain distance must be exceeded before dragging starts.
        /// </summary>
        float checkDistance = 0.05f;

        /// <summary>
        /// Update position and delta value
        /// </summary>
        /// <param name="pos">Transform postion</param>
        public void Process(Vector3 pos)
        {
            UpdateDelta(pos);
            UpdatePosition(pos);
        }

        /// <summary>
        /// Presend handler for HoverBegin
        /// </summary>
        /// <param name="eventArgs"></param>
        public void OnEnter(PointerEventArgs eventArgs)
        {
            UpdateHoverList(eventArgs.hoverList);

            if (UpdateEnter(eventArgs.target))
            {
                VRInputModule.Instance.HoverBegin(eventArgs.target, this);
            }
        }

        /// <summary>
        /// Presend handler for HoverEnd
        /// </summary>
        /// <param name="eventArgs"></param>
        public void OnExit(PointerEventArgs eventArgs)
        {
            UpdateHoverList(eventArgs.hoverList);
            ReleaseEnter();
            ReleasePress();
            ReleaseClick();
            VRInputModule.Instance.HoverEnd(eventArgs.target, this);
        }

        /// <summary>
        /// Presend handler for Click
        /// </summary>
        /// <param name="eventArgs"></param>
        public void OnClick(PointerEventArgs eventArgs)
        {
            UpdateHoverList(eventArgs.hoverList);

            if (pointerPress == eventArgs.target)
            {
                UpdateClick(eventArgs.target);
                PointerSelected();
                VRInputModule.Instance.PointerClick(eventArgs.target, this);
            }
        }

        /// <summary>
        /// Presend handler for Up
        /// </summary>
        /// <param name="eventArgs"></param>
        public void OnUp(PointerEventArgs eventArgs)
        {
            if (null != pointerDrag)
            {
                VRInputModule.Instance.PointerUp(pointerDrag.gameObject, this);
                return;
            }

            UpdateHoverList(eventArgs.hoverList);
            ReleaseSelected();
            ReleaseDrag();
            if (null != pointerPress)
                VRInputModule.Instance.PointerUp(pointerPress, this);
        }

        /// <summary>
        /// Presend handler for Down
        /// </summary>
        /// <param name="eventArgs"></param>
        public void OnDown(PointerEventArgs eventArgs)
        {
            UpdateHoverList(eventArgs.hoverList);
            ReleaseClick();
            ReleaseSelected();
            ReleaseDrag();
            FindDragObject();
            UpdatePress(eventArgs.target);
            UpdateSelected(eventArgs.target);
            UpdatePressPosition(eventArgs.point);
            VRInputModule.Instance.PointerDown(pointerPress, this);
        }

        /// <summary>
        /// State
        /// </summary>
        /// <param name="eventArgs"></param>
        public void OnState(PointerEventArgs eventArgs)
        {
            UpdateHoverList(eventArgs.hoverList);

            CheckDragging(eventArgs.point);
        }

        /// <summary>
        /// Use for set default drag object
        /// After received pointer down event
        /// executed this event
        /// </summary>
        public void DownDragValue()
        {

        }

        /// <summary>
        /// Upon reaching the drag distance again,
        /// call the begin drag event.
        /// </summary>
        public void CheckBeginDrag()
        {
            if (isDragging && false == isBeginDrag)
            {
                pointerDrag.OnBeginDrag(this);
                isBeginDrag = true;
            }
        }

        /// <summary>
        /// Drag event
        /// </summary>
        public void CheckDrag()
        {
            if (isDragging)
                pointerDrag.OnDrag(this);
        }

        /// <summary>
        /// Releaseev he begin drag event for drag.
        /// </summary>
        public void CheckEndDrag()
        {
            if (isDragging)
            {
                pointerDrag.OnEndDrag(this);
                isBeginDrag = false;
                pointerPress = null;
            }
        }

        /// <summary>
        /// Use for know the current state is draging.
        /// </summary>
        /// <param name="currentPos"></param>
        public void CheckDragging(Vector3 currentPos)
        {
            if (isDragging || null == pointerDrag)
                return;

            float dist = Vector3.Distance(pressPosition, currentPos);

            if (checkDistance <= dist)
                isDragging = true;
        }

        /// <summary>
        /// Sets the hover object list.
        /// </summary>
        /// <param name="list">Raycast hit list</param>
        private void UpdateHoverList(List<GameObject> list)
        {
            hoveredList = list;
        }

        /// <summary>
        /// Sets the Pointer Enter object.
        /// </summary>
        /// <param name="target">Collider hit transform</param>
        private bool UpdateEnter(GameObject target)
        {
            if (pointerEnter != target)
            {
                pointerEnter = target;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the click object.
        /// </summary>
        /// <param name="target">Pointer Press or Pointer Selected object</param>
        private void UpdateClick(GameObject target)
        {
            if (null == target)
                return;

            pointerClick = target;
        }

        /// <summary>
        /// Sets the press object for collider transform.
        /// </summary>
        /// <param name="target">Collider hit transform</param>
        private void UpdatePress(GameObject target)
        {
            if (null == target)
            {
                pointerPress = null;   // a press on nothing leaves no object pressed
                return;
            }

            pointerPress = target;
        }

        /// <summary>
        /// Sets the select object for collider transform.
        /// </summary>
        /// <param name="target">Collider hit transform</param>
        private void UpdateSelected(GameObject target)
        {
            if (null == target)
                return;

            pointerSelected = target;
        }

        /// <summary>
        /// Sets the drag object.
        /// </summary>
        /// <param name="target"></param>
        private void UpdateDrag(VRDragSystem target)
        {
            if (null == target)
                return;

            pointerDrag = target;
        }

        /// <summary>
        /// Sets the postion value.
        /// </summary>
        /// <param name="pos">Transform position</param>
        private void UpdatePosition(Vector3 pos)
        {
            position = pos;
        }

        /// <summary>
        /// Sets the delta value.
        /// </summary>
        /// <param name="pos"></param>
        private void UpdateDelta(Vector3 pos)
        {
            deltaPosition = pos - position;
        }

        /// <summary>
        /// Sets the press position value
        /// </summary>
        /// <param name="pos">Transform position</param>
        private void UpdatePressPosition(Vector3 pos)
        {
            pressPosition = pos;
        }

        /// <summary>
        /// Find drag object in children
        /// </summary>
        private void FindDragObject()
        {
            if (null != pointerDrag)
                return;

            for (int i = 0; i < hoveredList.Count; i++)
            {
                if (null != hoveredList[i].GetComponent<BlockingMask>())
                    return;

                VRDragSystem drag = hoveredList[i].GetComponent<VRDragSystem>();

                if (null != drag)
                {
                    pointerDrag = drag;
                    return;
                }
            }
        }

        /// <summary>
        /// Release the pointer press object in the selected object and drag object.
        /// Release the drag object in the pointer press object.
        /// so that the drag object will be equal to the selected object.
        /// </summary>
        private void ReleasePress()
        {
            if (null != pointerPress && null != pointerDrag && pointerDrag.gameObject != pointerPress)
            {
                pointerSelected = pointerPress;
                VRInputModule.Instance.Selected(pointerPress, this);
                VRInputModule.Instance.PointerUp(pointerPress, this);
                pointerPress = null;
            }
        }


        /// <summary>
        /// The pointer press object becomes the pointer select object.
        /// </summary>
        private void PointerSelected()
        {
            if (null != pointerPress)
            {
                pointerSelected = pointerPress;
                VRInputModule.Instance.Selected(pointerPress, this);
                pointerPress = null;
            }
        }

        /// <summary>
        /// Release the pointer select object.
        /// </summary>
        private void ReleaseSelected()
        {
            if (null != pointerSelected)
            {
                VRInputModule.Instance.Deselect(pointerSelected, this);
                pointerSelected = null;
            }
        }

        /// <summary>
        /// Release the hover enter object.
        /// </summary>
        private void ReleaseEnter()
        {
            if (null != pointerEnter)
            {
                pointerEnter = null;
            }
        }

        /// <summary>
        /// Release the pointer click object.
        /// </summary>
        private void ReleaseClick()
        {
            if (null != pointerClick)
            {
                pointerClick = null;
            }
        }

        /// <summary>
        /// Release the values of the pointer drag object and the isDragging Values.
        /// </summary>
        private void ReleaseDrag()
        {
            if (null == pointerSelected)
            {
                pointerDrag = null;
                isDragging = false;
            }
        }

        public void InitData()
        {
            hoveredList = new List<GameObject>();
        }
    }
}
