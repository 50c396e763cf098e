// Stand-in for the Unity engine: Debug, Time, Input (set by the host), Application, settings,
// PlayerPrefs (kept in a file), JsonUtility, Resources, Caching, Physics and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum KeyCode
    {
        None = 0, Tab = 9, Alpha6 = 54, A = 97, D = 100, E = 101, F = 102, Q = 113, R = 114, S = 115, W = 119,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, PageUp = 280, PageDown = 281, F8 = 289,
        RightShift = 303, LeftShift = 304, LeftControl = 306, Mouse0 = 323, Mouse1 = 324
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public int fingerId { get; set; }
    }

    public sealed class SleepTimeout { public const int NeverSleep = -1; }
    public abstract class PropertyAttribute : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// The required type is ignored, so AddComponent here does not add it, unlike Unity, which adds
    /// the required component along with the one asked for.
    /// </summary>
    public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class Event { }

    public interface ILogger { bool logEnabled { get; set; } }

    public class Debug
    {
        class Logger : ILogger { public bool logEnabled { get; set; } = true; }
        public static ILogger unityLogger { get; } = new Logger();
        static void Write(string text) { if (unityLogger.logEnabled) Console.Out.WriteLine(text); }
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogError(object message) => Write("Error: " + message);
        internal static void LogException(Exception e) => Write("Exception: " + e);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    public class Time
    {
        static float scale = 1;
        internal static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        /// <summary>Real time, running within a frame too.</summary>
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        /// <summary>Frames run so far (the SteamVR stand-in dates its button changes by it).</summary>
        public static int frameCount { get; private set; }
        public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; deltaTime = dt * scale;
            time += deltaTime; frameCount++;
        }
        internal static void ResetClock() { scale = 1; time = deltaTime = unscaledDeltaTime = 0; frameCount = 0; clock.Restart(); }
    }

    public class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Vector3 mouse;

        // Host side: the devices.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        /// <summary>Host: a finger's state this frame (Began, Moved, Ended).</summary>
        public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            touchList.RemoveAll(t => t.fingerId == fingerId);
            touchList.Add(new Touch { fingerId = fingerId, position = position, phase = phase });
            touchList.Sort((a, b) => a.fingerId.CompareTo(b.fingerId));
        }
        public static void MoveMouse(Vector3 position)
        {
            axes["Mouse X"] = (position.x - mouse.x) * 0.1f;
            axes["Mouse Y"] = (position.y - mouse.y) * 0.1f;
            mouse = position;
        }
        static readonly List<Touch> touchList = new List<Touch>();
        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            axes.Remove("Mouse X"); axes.Remove("Mouse Y"); axes.Remove("Mouse ScrollWheel");
            for (int i = 0; i < touchList.Count; i++)
                if (touchList[i].phase == TouchPhase.Began || touchList[i].phase == TouchPhase.Moved)
                    touchList[i] = new Touch { phase = TouchPhase.Stationary, position = touchList[i].position, fingerId = touchList[i].fingerId };
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
        }
        internal static void ResetAll() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); touchList.Clear(); mouse = Vector3.zero; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
        public static Vector3 mousePosition => mouse;
        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();
    }

    public class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static void Quit() => Engine.QuitRequested = true;
        public static string streamingAssetsPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "ModularClient");
        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "ModularClient_Data");
    }

    public sealed class RenderSettings : Object
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300;
    }

    public sealed class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080, while Unity reports the actual screen or window size.
        /// </summary>
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
        public static int sleepTimeout { get; set; }
    }

    public sealed class QualitySettings : Object { public static int vSyncCount { get; set; } = 1; }

    public class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public sealed class Resources
    {
        /// <summary>Folders searched for resources, set by the host.</summary>
        public static List<string> folders { get; } = new List<string>();
        /// <summary>
        /// Only text assets are made. Each host folder is tried with the path plus each listed
        /// extension. A request for any type a TextAsset can't be assigned to gives null, while
        /// Unity loads any kind of asset from Resources folders.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (var dir in folders)
                foreach (var ext in new[] { ".txt", ".csv", ".json", ".bytes", "" })
                {
                    string file = Path.Combine(dir, path + ext);
                    if (File.Exists(file) && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                        return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
            return null;
        }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public class PlayerPrefs
    {
        static Dictionary<string, int> ints;
        static string File => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, int> Ints
        {
            get
            {
                if (ints == null)
                    ints = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, int>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, int>();
                return ints;
            }
        }
        /// <summary>
        /// Each call writes the whole file at once, while Unity keeps the change in memory until
        /// PlayerPrefs.Save or quit; only int values are held here.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Ints[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(ints));
        }
        public static int GetInt(string key, int defaultValue) => Ints.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>Host: forget the cached values, as a restarted program would.</summary>
        public static void Reload() => ints = null;
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Any instance field with a matching name is filled, private ones included, and types need
        /// no Serializable attribute, while Unity fills only public fields and those marked
        /// SerializeField; top-level arrays and lists are read here too, which Unity does not
        /// support.
        /// </summary>
        public static T FromJson<T>(string json) => (T)Read(JsonDocument.Parse(json).RootElement, typeof(T));

        static object Read(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt32());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t.IsArray)
                return ToArray(e.EnumerateArray().Select(x => Read(x, t.GetElementType())).ToList(), t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (var x in e.EnumerateArray()) list.Add(Read(x, t.GetGenericArguments()[0]));
                return list;
            }
            object o = Activator.CreateInstance(t);
            foreach (var p in e.EnumerateObject())
            {
                var f = t.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) f.SetValue(o, Read(p.Value, f.FieldType));
            }
            return o;
        }
        static Array ToArray(List<object> items, Type element)
        {
            var a = Array.CreateInstance(element, items.Count);
            for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
            return a;
        }
    }

    public sealed class Caching
    {
        static readonly HashSet<string> cached = new HashSet<string>();
        public static bool ready => true;
        public static bool IsVersionCached(string url, Hash128 hash) => cached.Contains(Path.GetFileName(url) + "@" + hash);
        internal static void Add(string url, Hash128 hash) => cached.Add(Path.GetFileName(url) + "@" + hash);
        public static bool ClearAllCachedVersions(string assetBundleName) => cached.RemoveWhere(k => k.StartsWith(assetBundleName + "@")) >= 0;
    }

    public class Physics
    {
        /// <summary>Hits the objects carrying a BoxCollider on the mask's layers, nearest first.</summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var box in Object.FindObjectsOfType<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                float? d = box.Intersect(ray);
                if (d.HasValue && d.Value <= maxDistance) hits.Add(new RaycastHit { distance = d.Value, hitTransform = box.transform });
            }
            int n = 0;
            foreach (var h in hits.OrderBy(h => h.distance).Take(results.Length)) results[n++] = h;
            return n;
        }
    }

    public class Collider : Component { }
    /// <summary>An axis-aligned box around its object's position, its size scaled as the object is.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal float? Intersect(Ray ray)
        {
            // The object's rotation never enters the bounds, unlike Unity's BoxCollider, which
            // turns with its transform.
            Vector3 c = transform.position, extent = Vector3.Scale(size, transform.lossyScale);
            float tmin = 0, tmax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = c[i] - Math.Abs(extent[i]) / 2, hi = c[i] + Math.Abs(extent[i]) / 2;
                if (Math.Abs(d) < 1e-6f) { if (o < lo || o > hi) return null; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return null;
            }
            return tmin;
        }
    }

    public sealed class RectTransformUtility
    {
        /// <summary>World position to screen pixels. With no camera, a plain orthographic view, one world unit a pixel;
        /// through a camera, a 60 degree perspective view from its position onto the screen.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 v = Quaternion.Inverse(cam.transform.rotation) * (worldPoint - cam.transform.position);
            return new Vector2(Screen.width / 2f + v.x / v.z * Focal, Screen.height / 2f + v.y / v.z * Focal);
        }

        /// <summary>With a camera, the screen point is taken through it onto the rectangle's plane.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 point = screenPoint;
            if (cam != null)
            {
                Vector3 origin = cam.transform.position, normal = rect.rotation * Vector3.forward;
                Vector3 ray = cam.transform.rotation * new Vector3((screenPoint.x - Screen.width / 2f) / Focal, (screenPoint.y - Screen.height / 2f) / Focal, 1);
                float along = Vector3.Dot(ray, normal);
                if (Math.Abs(along) < 1e-6f) return false;
                point = origin + ray * (Vector3.Dot(rect.position - origin, normal) / along);
            }
            Vector3 local = rect.InverseTransformPoint(point);
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }

        /// <summary>
        /// The view angle is fixed at 60 degrees and the camera's own field of view is never read,
        /// unlike Unity, which projects through the camera's settings.
        /// </summary>
        static float Focal => Screen.height / 2f / (float)Math.Tan(30 * Mathf.Deg2Rad);
    }

    public class GUIStyleState { public Color textColor { get; set; } }
    public class GUIStyle
    {
        public GUIStyle() { }
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    /// <summary>Draws nothing: keeps the texts drawn in the last OnGUI pass for the host to read.</summary>
    public class GUI
    {
        public static bool enabled { get; set; } = true;
        public static List<string> drawn { get; private set; } = new List<string>();
        static List<string> current = new List<string>();
        internal static void BeginFrame() => current = new List<string>();
        internal static void EndFrame() => drawn = current;
        public static void Label(Rect position, string text, GUIStyle style) => current.Add(text);
        public static void Box(Rect position, string text) => current.Add(text);
    }

    public class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void Space(float pixels) { }
    }
}
