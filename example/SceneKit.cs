// Helpers the scene builders use to create objects and wire them as a Unity scene would:
// UI objects with RectTransforms, persistent listeners, event triggers and blank placeholder art.
using telnotia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ModularClient.Example
{
    public static class SceneKit
    {
        public static GameObject Ui(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static GameObject Obj(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static Text Label(string name, Transform parent, string text = "")
        {
            var t = Ui(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        /// <summary>A button whose onClick calls target.method (a persistent listener), if given.</summary>
        public static Button Button(string name, Transform parent, Object target = null, string method = null)
        {
            var go = Ui(name, parent);
            go.AddComponent<Image>();
            var b = go.AddComponent<Button>();
            if (target != null) b.onClick.AddPersistentListener(target, method);
            return b;
        }

        public static Toggle Toggle(string name, Transform parent, Object target = null, string method = null)
        {
            var go = Ui(name, parent);
            go.AddComponent<Image>();
            var t = go.AddComponent<Toggle>();
            if (target != null) t.onValueChanged.AddPersistentListener(target, method);
            return t;
        }

        public static InputField Input(string name, Transform parent)
        {
            var go = Ui(name, parent);
            go.AddComponent<Image>();
            var f = go.AddComponent<InputField>();
            f.textComponent = Label("Text", go.transform);
            return f;
        }

        /// <summary>An EventTrigger entry calling target.method, as set in the inspector.</summary>
        public static void Trigger(GameObject go, EventTriggerType type, Object target, string method)
        {
            var trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddPersistentListener(target, method);
            trigger.triggers.Add(entry);
        }

        /// <summary>A PointerEvent relay entry (onPointerEnter, onPointerClick, ...) calling target.method(EventHandler).</summary>
        public static PointerEvent Relay(GameObject go, string pointerEvent, Object target, string method) =>
            Relay<PointerEvent>(go, pointerEvent, target, method);

        /// <summary>A relay entry of a PointerEvent or DragEvent (onDrag, onBeginDrag, onEndDrag) calling target.method(EventHandler).</summary>
        public static T Relay<T>(GameObject go, string eventName, Object target, string method) where T : telnotia.EventHandler
        {
            var relay = go.GetComponent<T>() ?? go.AddComponent<T>();
            var field = typeof(T).GetField(eventName);
            var ev = (telnotia.EventHandler.ParamEvent)field.GetValue(relay);
            if (ev == null) field.SetValue(relay, ev = new telnotia.EventHandler.ParamEvent());
            ev.AddPersistentListener(target, method);
            return relay;
        }

        /// <summary>The scene's SoundBucket with blank clips of the given names and lengths.</summary>
        public static SoundBucket Sounds((string name, float length)[] backgrounds, params (string name, float length)[] effects)
        {
            var bucket = new GameObject("SoundBucket").AddComponent<SoundBucket>();
            foreach (var (name, length) in backgrounds) bucket.backgrounds.Add(Clip(name, length));
            foreach (var (name, length) in effects) bucket.sounds.Add(Clip(name, length));
            return bucket;
        }

        /// <summary>The scene's LanguagePack, switched on, reading the given CSV text.</summary>
        public static void Language(string name, string csv)
        {
            var language = new GameObject("LanguagePack").AddComponent<LanguagePack>();
            language.use = true;
            language.csvAsset = new TextAsset(csv) { name = name };
        }

        /// <summary>Hover feedback on a control: UIHoverEvent driven through the PointerEvent relay.</summary>
        public static UIHoverEvent HoverFeedback(GameObject go)
        {
            var hover = go.AddComponent<UIHoverEvent>();
            Relay(go, "onPointerEnter", hover, "OnHover");
            Relay(go, "onPointerExit", hover, "OnExit");
            return hover;
        }

        public static AudioClip Clip(string name, float length) => AudioClip.Create(name, length);

        public static Texture2D Texture(string name, int width, int height) => new Texture2D(width, height) { name = name };

        public static Sprite Sprite(string name, int width, int height) =>
            UnityEngine.Sprite.Create(Texture(name, width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100);
    }
}
