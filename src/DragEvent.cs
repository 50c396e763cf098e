/*
 * Forwards drag begin, drag and drag end callbacks from the event system to inspector-assigned
 * ParamEvent lists through the inherited EventCall. EventCall stores the PointerEventData in
 * pointData and invokes each persistent listener method that takes one EventHandler parameter,
 * passing this component.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.XR;

namespace telnotia
{
    public class DragEvent : EventHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        public ParamEvent onDrag;
        public ParamEvent onBeginDrag;
        public ParamEvent onEndDrag;

        public void Awake()
        {
            //VRDragSystem을 사용할 수 있으나. , 드래그 가능한 객체인 어떤것만 지정해야함.
            //아니라면 상속 클래스를 만들어서 관리하면 됾.
            if (null == GetComponent<VRDragSystem>() && XRSettings.enabled)
            {
                // Added only when XR is enabled and none is already attached, so several DragEvent
                // components on one object share a single VRDragSystem.
                gameObject.AddComponent<VRDragSystem>();
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            EventCall(eventData, onBeginDrag);
        }

        public void OnDrag(PointerEventData eventData)
        {
            EventCall(eventData, onDrag);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            EventCall(eventData, onEndDrag);
        }
    }
}
