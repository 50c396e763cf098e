using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace telnotia
{
    //Event 관련된 스크립트들의 null체크를 제외한 모든 곳에서 기본 MonoBehaviour를 이 스크립트로 교체 할 수있음.
    public abstract class EventHandler : MonoBehaviour
    {
        //이벤트 시스템에서 받아온 데이터 구조체임. 이 구조체에서 지원하는 정보 전체 다 가져옴.
        public PointerEventData pointData = null;

        [Serializable]
        public class ParamEvent : UnityEvent<PointerEvent> { }
        //여러 인자가 들어올 수 있으므로 인터페이스 형식 물러옴

        //이벤트에 포인트 이벤트를 넘겨주기 위해서는 UnityEvent<pointEvent>로 리턴 해주어야함.
        //이벤트에 침범하는 CustomEvent를 하나 생성함 .
        protected CustomUnityEvent customEvent;

        void Start()
        {
            //인스펙터창에 보이는 이벤트 등록을 위하여 생성
            customEvent = new CustomUnityEvent();
            //inspector EventSystem에서 하이라키 rect에 있는 이 컴포넌트를 끌어오면 여러개 등록이 가능
        }

        //인자로 해당 객체의 데이터를 넘겨주면서 받아온 paramEvent를 call back 하는 역할
        protected void EventCall(PointerEventData currentPointData, ParamEvent currentEvent)
        {
            //이벤트시스템에서 받아온 파라미터 이벤트를 관리 하는 역활 실제로 변하는 이벤트를 변화 시킨 다는 것으로 볼 수 있다.
            UpdatePointData(currentPointData);

            //변화하는 이벤트중 callback 해주는 함수 호출 역활
            InvokeEventCallBack(currentEvent);
        }

        //실제로 이벤트가 변화 할 때 받아온 파라미터 데이터를 현재 이벤트 시스템에서 파라미터 정보에 갱신 역활
        protected void UpdatePointData(PointerEventData currentPointData)
        {
            //이벤트시스템에서 uniy event로 넘어왔을 때 넘어온 이벤트를 저장하는 역활
            pointData = currentPointData;
        }

        //paramEvent = (PointerEvent) 구조체 이벤트가 실제로 변하면 주어진 접근 할수 있는 함수 포인터에 접근해서 실제로 call 해주는 역활 구조체를 넘긴다는 것은 매개변수가 있는 이벤트를 의미 한다고 볼 수 있다.
        protected void InvokeEventCallBack(ParamEvent paramEvent)
        {
            //곧 발생하는 이벤트 접근 해야할 이벤트가 칼이 아닌 이벤트 extend #CustomUnityEvent 인 이유는 CustomUnityEvent에서 특정 매개변수가 있는 이벤트만 call 해야하기 때문이다.
            if (null == customEvent)
            {
                return;
            }

            //패러미터 이벤트가 하나라도 있으면 진입한다 event 가 오브젝트에 등록하면 개수
            if (null != paramEvent)
            {
                //paramEvent에 등록된 객체들을 순서대로 끝가지 불러옴
                for (int i = 0; i < paramEvent.GetPersistentEventCount(); i++)
                {
                    //ParamEvent에 등록한 객체(Rectangle 오브젝트)인 객체를 리턴함.
                    UnityEngine.Object target = paramEvent.GetPersistentTarget(i);

                    //주어진 객체에 내가 호출하고자 하는 이벤트의 메서드 이름을 참조해서 ,
                    string methodName = paramEvent.GetPersistentMethodName(i);

                    //매개변수가 하나 들어오는 메서드를 찾음.
                    MethodInfo methodInfo = customEvent.GetMethodInfo(methodName, target, new Type[1] { typeof(EventHandler) });

                    if (null == methodInfo)
                        continue;

                    object[] arguments = new object[1] { this };

                    //이 메서드 정보 Methodinfo를 객체에 연결해서 인자(arguments)로 호출한다
                    methodInfo.Invoke(target, arguments);
                }
            }
        }

        protected class CustomUnityEvent : UnityEvent
        {
            public Type[] arguments;

            //FindMethod_Impl  Unity Event 가 제공해주는 virtual functino 이다.
            //이 Methodinfo를 찾는 행위는 파라미터 이벤트만 수행해야하므로 FindMethod_Impl를 변경하여 진행함.
            protected override MethodInfo FindMethod_Impl(string name, object targetObj)
            {
                //인스펙터에 매개변수가 이벤트 문자열명 있음 구해옴
                //MethodInfo - 메서드가 인식할 수 있는 형태
                //name 오브젝트 targetObj가 지닌 name 이라는 이름을 가진 메서드임?. ?  우리는 이벤트를 원하므로 인자가 metohd에 parameter 로 들어감.
                return UnityEngine.Events.UnityEventBase.GetValidMethodInfo(targetObj, name, arguments);
            }

            //Empty type den UnityEvent라고 할지라도 method의 인자를 핸들링 할 수 있는 메서드는 ParamEvent를 넘어온 CustomUnityEvent를 넘어오는 혼재된 UnityEvent에서 parameter 이벤트가 있으면 실제로 터진 것을 알 수 있음
            public MethodInfo GetMethodInfo(string name, object targetObj, Type[] typeArray)
            {
                this.arguments = typeArray;
                return FindMethod_Impl(name, targetObj);
            }
        }
    }
}
