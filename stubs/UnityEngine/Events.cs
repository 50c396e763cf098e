// Stand-in for the Unity engine: UnityEvent with runtime listeners and the persistent listeners
// (target + method name) a scene wires; the event system's handler interfaces, pointer data,
// ExecuteEvents and EventTrigger; scene loading.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        List<(Object target, string method, object[] args)> persistent = new List<(Object, string, object[])>();
        protected List<Delegate> calls = new List<Delegate>();

        /// <summary>A copy for an instantiated object: persistent targets mapped to the clones, no runtime listeners.</summary>
        internal UnityEventBase CloneFor(Func<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.persistent = persistent.Select(p => (map(p.target), p.method, p.args)).ToList();
            copy.calls = new List<Delegate>();
            return copy;
        }

        /// <summary>Host: a listener as the scene's inspector stores it; args are its constant arguments, if any.</summary>
        public void AddPersistentListener(Object target, string methodName, params object[] args) => persistent.Add((target, methodName, args));

        protected abstract MethodInfo FindMethod_Impl(string name, object targetObj);
        public int GetPersistentEventCount() => persistent.Count;
        public Object GetPersistentTarget(int index) => persistent[index].target;
        public string GetPersistentMethodName(int index) => persistent[index].method;

        public static MethodInfo GetValidMethodInfo(object obj, string functionName, Type[] argumentTypes)
        {
            for (Type t = obj.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == functionName && x.GetParameters().Select(p => p.ParameterType)
                        .SequenceEqual(argumentTypes, new AssignableComparer()));
                if (m != null) return m;
            }
            return null;
        }

        class AssignableComparer : IEqualityComparer<Type>
        {
            public bool Equals(Type param, Type arg) => param.IsAssignableFrom(arg) && param.IsPrimitive == arg.IsPrimitive;
            public int GetHashCode(Type t) => 0;
        }

        /// <summary>Calls the persistent listeners: with their constant arguments, else with the event's own.</summary>
        protected void InvokePersistent(object[] eventArgs, Type[] eventTypes)
        {
            foreach (var (target, method, args) in persistent.ToArray())
            {
                if (!target) continue;
                // Here the call's shape is inferred: any constant arguments are used, and
                // otherwise the event's own arguments are used, with a parameterless method as the
                // fallback. Unity instead stores each persistent listener's mode along with it.
                bool useConst = args != null && args.Length > 0;
                var types = useConst ? args.Select(a => a.GetType()).ToArray() : eventTypes;
                var m = GetValidMethodInfo(target, method, types) ?? GetValidMethodInfo(target, method, Type.EmptyTypes);
                if (m == null) { Debug.LogError("Persistent listener " + method + " not found on " + target.name); continue; }
                m.Invoke(target, m.GetParameters().Length == 0 ? null : useConst ? args : eventArgs);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke()
        {
            InvokePersistent(new object[0], Type.EmptyTypes);
            foreach (UnityAction c in calls.ToArray()) c();
        }
        protected override MethodInfo FindMethod_Impl(string name, object targetObj) => GetValidMethodInfo(targetObj, name, Type.EmptyTypes);
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 }, new[] { typeof(T0) });
            foreach (UnityAction<T0> c in calls.ToArray()) c(arg0);
        }
        protected override MethodInfo FindMethod_Impl(string name, object targetObj) => GetValidMethodInfo(targetObj, name, new[] { typeof(T0) });
    }

    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => calls.Add(call);
        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(new object[] { arg0, arg1 }, new[] { typeof(T0), typeof(T1) });
            foreach (UnityAction<T0, T1> c in calls.ToArray()) c(arg0, arg1);
        }
        protected override MethodInfo FindMethod_Impl(string name, object targetObj) => GetValidMethodInfo(targetObj, name, new[] { typeof(T0), typeof(T1) });
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name { get; internal set; } }
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>Loads at the end of the frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        internal static void RaiseLoaded(Scene s) => sceneLoaded?.Invoke(s, LoadSceneMode.Single);
        internal static void ClearHandlers() => sceneLoaded = null;
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { protected virtual void Start() { } }

    /// <summary>Runs its enabled input module each frame, as Unity's event system does.</summary>
    public class EventSystem : UIBehaviour
    {
        void Update()
        {
            // Every enabled input module is processed each frame here, while Unity's event system
            // runs only the one module it has made current.
            foreach (var module in GetComponents<BaseInputModule>())
                if (module.enabled) module.Process();
        }

        public static EventSystem current => FindObjectOfType<EventSystem>();
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// Only the selection is stored, and no OnDeselect or OnSelect is sent, unlike Unity, which
        /// calls OnDeselect on the old object and OnSelect on the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }

    public abstract class AbstractEventData { }
    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        public GameObject selectedObject { get; set; }
    }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public bool dragging { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, e) => h.OnPointerExit((PointerEventData)e);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag((PointerEventData)e);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, e) => h.OnSelect(e);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, e) => h.OnDeselect(e);
        public static EventFunction<ICancelHandler> cancelHandler { get; } = (h, e) => h.OnCancel(e);

        /// <summary>Calls the handler on each active and enabled component of the target that implements it.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.enabled).ToArray();
            // An exception thrown by one handler propagates and skips the others, whereas Unity's
            // ExecuteEvents logs it and goes on to the next handler.
            foreach (var h in handlers) functor(h, eventData);
            return handlers.Length > 0;
        }
    }

    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, BeginDrag = 13, EndDrag = 14 }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers = new List<Entry>();

        void Fire(EventTriggerType id, BaseEventData e)
        {
            foreach (var t in triggers.ToArray()) if (t.eventID == id) t.callback.Invoke(e);
        }
        public void OnPointerEnter(PointerEventData e) => Fire(EventTriggerType.PointerEnter, e);
        public void OnPointerExit(PointerEventData e) => Fire(EventTriggerType.PointerExit, e);
        public void OnPointerDown(PointerEventData e) => Fire(EventTriggerType.PointerDown, e);
        public void OnPointerUp(PointerEventData e) => Fire(EventTriggerType.PointerUp, e);
        public void OnPointerClick(PointerEventData e) => Fire(EventTriggerType.PointerClick, e);
        public void OnBeginDrag(PointerEventData e) => Fire(EventTriggerType.BeginDrag, e);
        public void OnDrag(PointerEventData e) => Fire(EventTriggerType.Drag, e);
        public void OnEndDrag(PointerEventData e) => Fire(EventTriggerType.EndDrag, e);
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();
        public abstract void Process();
    }
}
