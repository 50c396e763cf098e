/*
 * Relays pointer enter, exit, click, down and up events to the matching inspector ParamEvent
 * through EventCall. EventCall records the PointerEventData in pointData and invokes each
 * persistent listener method that takes one EventHandler parameter, passing this component.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace telnotia
{
    public class PointerEvent : EventHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public ParamEvent onPointerEnter;
        public ParamEvent onPointerClick;
        public ParamEvent onPointerExit;
        public ParamEvent onPointerDown;
        public ParamEvent onPointerUp;

        //인자는 이 컴포넌트를 붙이면 받는 인자값임.
        //이것을 인스펙터에 연결하면 미리 각 함수들이 ui 에 연결해서 data 를 보여줄 수 있게 됨.
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Before Start has created customEvent, EventCall still updates pointData but invokes
            // no listeners.
            EventCall(eventData, onPointerEnter);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            EventCall(eventData, onPointerExit);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            EventCall(eventData, onPointerClick);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            EventCall(eventData, onPointerUp);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            EventCall(eventData, onPointerDown);
        }
    }
}
