// Stand-in for the Unity engine: the player loop. MonoBehaviour with coroutines and Invoke, the
// frame loop the host steps (Engine.Step), object cloning, destruction and scene loading through
// the builders the host registers by scene name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> done = () => true;
        public bool isDone => done();
        public float progress => isDone ? 1 : 0;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitingFor;
        internal float resumeAt;
        internal bool finished;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal List<(string method, float due, float repeat)> invokes = new List<(string, float, float)>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { null }));
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.finished = true;
            coroutines.Remove(routine);
        }
        public void StopAllCoroutines()
        {
            foreach (var c in coroutines) c.finished = true;
            coroutines.Clear();
        }
        public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.time + time, -1));
        public void InvokeRepeating(string methodName, float time, float repeatRate) => invokes.Add((methodName, Time.time + time, repeatRate));
        public void CancelInvoke() => invokes.Clear();
    }

    /// <summary>The host's side of the engine: frame loop, scene builders, quit flag.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static int loading;
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();

        public static bool QuitRequested { get; internal set; }
        public static int FrameCount { get; private set; }
        public static string ActiveScene { get; private set; }
        /// <summary>Certificate authorities this machine trusts besides the system's (the host adds the stand-in server's).</summary>
        public static System.Security.Cryptography.X509Certificates.X509Certificate2Collection TrustedRoots { get; } = new System.Security.Cryptography.X509Certificates.X509Certificate2Collection();

        /// <summary>Registers the builder that creates a scene's objects when it is loaded.</summary>
        public static void RegisterScene(string sceneName, Action builder) => builders[sceneName] = builder;

        /// <summary>Destroys everything and resets the clocks, input and settings (a new run).</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) DestroyNow(g);
            objects.Clear(); destroyQueue.Clear(); pendingAwake.Clear(); builders.Clear();
            pendingScene = null; ActiveScene = null; QuitRequested = false; FrameCount = 0; loading = 0;
            SceneManager.ClearHandlers();
            Time.ResetClock();
            Input.ResetAll();
            Debug.unityLogger.logEnabled = true;
        }

        /// <summary>Loads a scene now: builds it and raises sceneLoaded.</summary>
        public static void LoadSceneNow(string sceneName)
        {
            if (!builders.TryGetValue(sceneName, out var build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var g in objects.Where(g => g.transform.parent == null && !g.keep).ToArray()) DestroyNow(g);
            ActiveScene = sceneName;
            loading++;
            try { build(); }
            finally { loading--; }
            foreach (var mb in pendingAwake.ToArray()) if (mb.gameObject.activeInHierarchy) Awaken(mb);
            pendingAwake.Clear();
            SceneManager.RaiseLoaded(new Scene { name = sceneName });
        }

        internal static void RequestScene(string name) => pendingScene = name;

        /// <summary>Host: takes an object out of the scene to serve as a prefab for Instantiate.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.prefab = true;
            objects.Remove(go);
            foreach (var child in go.transform.children) MakePrefab(child.gameObject);
            return go;
        }

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void Step(float frameSeconds)
        {
            // No FixedUpdate is sent and no physics step runs in this frame loop, unlike Unity,
            // which calls FixedUpdate at a fixed rate ahead of Update.
            FrameCount++;
            Time.Advance(frameSeconds);
            foreach (var mb in Live()) if (!mb.started && mb.awoken) { mb.started = true; Message(mb, "Start"); }
            foreach (var mb in Live()) if (mb.started) Message(mb, "Update");
            foreach (var c in AllComponents().ToArray())
            {
                if (c is Animation an && an.enabled && an.gameObject.activeInHierarchy) an.Tick(Time.deltaTime);
                else if (c is AudioSource au && au.gameObject.activeInHierarchy) au.Tick(Time.unscaledDeltaTime);
            }
            foreach (var mb in Alive()) RunInvokes(mb);
            foreach (var mb in Alive()) foreach (var co in mb.coroutines.ToArray())
                    if (!(co.waitingFor is WaitForEndOfFrame)) Advance(co);
            foreach (var mb in Live()) if (mb.started) Message(mb, "LateUpdate");
            GUI.BeginFrame();
            foreach (var mb in Live()) if (mb.started) Message(mb, "OnGUI");
            GUI.EndFrame();
            foreach (var mb in Alive()) foreach (var co in mb.coroutines.ToArray())
                    if (co.waitingFor is WaitForEndOfFrame) { co.waitingFor = null; Advance(co); }
            foreach (var o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            Input.EndFrame();
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadSceneNow(s); }
        }

        /// <summary>Runs frames of the given length until the given seconds of unscaled time have passed or Quit is called.</summary>
        public static void Run(float seconds, float frameSeconds = 1f / 60)
        {
            for (float t = 0; t < seconds - 1e-6f && !QuitRequested; t += frameSeconds) Step(frameSeconds);
        }

        internal static IEnumerable<Component> AllComponents() =>
            objects.ToArray().Where(g => !g.destroyed).SelectMany(g => g.components.ToArray()).Where(c => !c.destroyed);
        static IEnumerable<MonoBehaviour> Alive() => AllComponents().OfType<MonoBehaviour>().Where(m => m.gameObject.activeInHierarchy).ToArray();
        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (var mb in Alive()) if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) yield return mb;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        internal static void Message(Component c, string name)
        {
            var m = FindMethod(c.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (loading > 0) { pendingAwake.Add(mb); return; }
            if (c.gameObject.activeInHierarchy) Awaken(mb);
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Message(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Message(mb, "OnEnable");
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject g) =>
            g.components.OfType<MonoBehaviour>().Concat(g.transform.children.ToArray().SelectMany(c => Behaviours(c.gameObject))).ToArray();

        internal static void Activate(GameObject g)
        {
            if (loading > 0) return;
            foreach (var mb in Behaviours(g))
            {
                if (!mb.gameObject.activeInHierarchy) continue;
                if (!mb.awoken) Awaken(mb);
                else if (mb.enabled) Message(mb, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (var mb in Behaviours(g))
            {
                if (mb.awoken && mb.enabled) Message(mb, "OnDisable");
                mb.StopAllCoroutines();
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                if (g.activeInHierarchy) Deactivate(g);
                foreach (var c in g.components.Skip(1).ToArray()) DestroyNow(c);
                g.destroyed = g.transform.destroyed = true;
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) Message(mb, "OnDisable");
                    mb.StopAllCoroutines();
                    mb.CancelInvoke();
                    if (mb.awoken) Message(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void RunInvokes(MonoBehaviour mb)
        {
            for (int i = 0; i < mb.invokes.Count; i++)
            {
                var inv = mb.invokes[i];
                if (inv.due > Time.time + 1e-5f) continue;
                if (inv.repeat > 0) mb.invokes[i] = (inv.method, inv.due + inv.repeat, inv.repeat);
                else mb.invokes.RemoveAt(i--);
                var m = FindMethod(mb.GetType(), inv.method);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + inv.method + " couldn't be called."); continue; }
                try { m.Invoke(mb, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                if (mb.destroyed) return;
            }
        }

        internal static void Advance(Coroutine co)
        {
            if (co.finished) return;
            object w = co.waitingFor;
            if (w is WaitForSeconds && Time.time + 1e-5f < co.resumeAt) return;
            if (w is Coroutine inner && !inner.finished) return;
            if (w is AsyncOperation op && !op.isDone) return;
            co.waitingFor = null;
            while (co.stack.Count > 0 && !co.finished)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; co.stack.Clear(); break; }
                if (co.finished) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is WaitForSeconds ws) co.resumeAt = Time.time + ws.seconds;
                if (y is Coroutine c2 && c2.finished) continue;
                if (y is AsyncOperation a && a.isDone && !(y is Coroutine)) { co.waitingFor = null; return; }
                co.waitingFor = y;
                return;
            }
            co.finished = true;
            co.owner.coroutines.Remove(co);
        }

        internal static T Clone<T>(T original) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) { var copy = (Object)CloneFields(original); return (T)copy; }
            var map = new Dictionary<Object, Object>();
            loading++;
            GameObject dst;
            try { dst = CloneTree(src, map); }
            finally { loading--; }
            foreach (var pair in map.ToArray())
                if (pair.Key is MonoBehaviour) Remap(pair.Value, map);
            dst.name = src.name + "(Clone)";
            var toAwake = pendingAwake.Where(mb => mb.gameObject.transform.root == dst.transform.root).ToArray();
            if (loading == 0)
            {
                foreach (var mb in toAwake) { pendingAwake.Remove(mb); if (mb.gameObject.activeInHierarchy) Awaken(mb); }
            }
            return (T)map[(Object)original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform) { layer = src.layer, active = src.active, tag = src.tag };
            map[src] = dst;
            Transform st = src.transform, dt = dst.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            // Only sizeDelta is copied from a RectTransform here, while Unity's Instantiate copies
            // all of its serialized layout, such as anchors and pivot.
            if (st is RectTransform sr) ((RectTransform)dt).sizeDelta = sr.sizeDelta;
            map[st] = dt;
            foreach (var c in src.components.Skip(1))
            {
                var copy = (Component)CloneFields(c);
                copy.go = dst;
                if (copy is MonoBehaviour mb) { mb.awoken = mb.started = false; }
                dst.components.Add(copy);
                map[c] = copy;
                Added(copy);
            }
            foreach (var child in st.children.ToArray())
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(dt, false);
            }
            return dst;
        }

        static object CloneFields(object o)
        {
            // The clone is a shallow copy, so reference fields that are neither engine objects nor
            // remapped below are shared with the original, whereas Unity's Instantiate deep-copies
            // serialized lists, arrays and nested serializable classes.
            var copy = (object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
            if (copy is MonoBehaviour mb) { mb.coroutines = new List<Coroutine>(); mb.invokes = new List<(string, float, float)>(); }
            return copy;
        }

        static void Remap(Object copy, Dictionary<Object, Object> map)
        {
            // The walk stops at MonoBehaviour, so references are remapped to the clones only on
            // script components, whereas Unity also points other components' references at the
            // copied objects.
            for (Type t = copy.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(copy);
                    if (v is Object ov && map.TryGetValue(ov, out var nv)) f.SetValue(copy, nv);
                    else if (v is Events.UnityEventBase ev) f.SetValue(copy, ev.CloneFor(o => o != null && map.TryGetValue(o, out var m) ? m : o));
                    else if (v is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
                    {
                        var na = (Array)arr.Clone();
                        for (int i = 0; i < na.Length; i++)
                            if (na.GetValue(i) is Object e && map.TryGetValue(e, out var ne)) na.SetValue(ne, i);
                        f.SetValue(copy, na);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && !f.IsInitOnly)
                    {
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out var ne) ? ne : e);
                        f.SetValue(copy, nl);
                    }
                }
        }
    }
}
