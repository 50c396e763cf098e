// Stand-in for the Unity engine: assets (blank placeholders with a name and a size or length),
// Animation advancing in scaled time, AudioSource keeping what it plays, cameras, canvases and
// renderers that hold their settings and draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot and pixelsPerUnit arguments are dropped here, while Unity keeps them on the
        /// sprite and uses them to place and scale it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { rect = rect, name = texture?.name };
    }
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        /// <summary>Host: a blank clip of the given length.</summary>
        public static AudioClip Create(string name, float length) => new AudioClip { name = name, length = length };
    }
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }
    public class Motion : Object { }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
    }

    public sealed class AnimationClip : Motion
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
        /// <summary>Poses the object at that time: nothing is drawn here.</summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public sealed class AnimationState
    {
        internal AnimationClip clip;
        internal bool playing;
        public float length => clip.length;
        public float speed { get; set; } = 1;
        public float time { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        /// <summary>Host: a clip the animation can play under the given name.</summary>
        public void AddClip(AnimationClip c, string newName) => states[newName] = new AnimationState { clip = c };
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : null;
        public bool isPlaying => states.Values.Any(s => s.playing);
        public bool Play(string animation)
        {
            if (!states.TryGetValue(animation, out var s)) return false;
            foreach (var o in states.Values) o.playing = false;
            s.playing = true;
            return true;
        }
        public void Stop() { foreach (var s in states.Values) s.playing = false; }

        internal void Tick(float dt)
        {
            foreach (var s in states.Values.Where(x => x.playing).ToArray())
            {
                float from = s.time, to = s.time + dt * s.speed;
                foreach (var ev in s.clip.events)
                    if (ev.time >= System.Math.Min(from, to) && ev.time < System.Math.Max(from, to))
                        gameObject.SendMessage(ev.functionName, null, SendMessageOptions.DontRequireReceiver);
                s.time = to < 0 ? 0 : to > s.length ? s.length : to;
                s.clip.SampleAnimation(gameObject, s.time);
                if ((s.speed >= 0 && to >= s.length) || (s.speed < 0 && to <= 0)) s.playing = false;
            }
        }
    }

    public sealed class AssetBundleManifest : Object
    {
        internal string[] bundles = new string[0];
        public string[] GetAllAssetBundles() => bundles.ToArray();
    }

    public sealed class Font : Object
    {
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
        public int cullingMask { get; set; } = -1;
        public float farClipPlane { get; set; } = 1000;
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
    }

    public class Renderer : Component
    {
        Material[] materials = { new Material() };
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// The getter gives the renderer's stored material itself, unlike Unity, where reading
        /// material makes a per-renderer copy and further changes no longer touch the shared one.
        /// </summary>
        public Material material { get => materials[0]; set => materials = new[] { value }; }
        public Material sharedMaterial { get => materials[0]; set => materials = new[] { value }; }
        public Material[] sharedMaterials { get => materials; set => materials = value; }
    }
    public class MeshRenderer : Renderer { }
    public sealed class LineRenderer : Renderer
    {
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        /// <summary>
        /// This stub has a fixed array of two positions and no positionCount, so an index above 1
        /// throws here, while Unity sizes the line by positionCount.
        /// </summary>
        internal Vector3[] positions { get; } = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class AudioBehaviour : Behaviour { }
    public sealed class AudioSource : AudioBehaviour
    {
        float played;
        /// <summary>Host: the one-shots still sounding, each lasting its clip's length.</summary>
        public List<(AudioClip clip, float left)> oneShots { get; } = new List<(AudioClip, float)>();
        public AudioClip clip { get; set; }
        bool playing;
        public bool isPlaying => playing || oneShots.Count > 0;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public void Play() { if (clip == null) return; playing = true; played = 0; }
        public void Pause() => playing = false;
        public void Stop() { playing = false; played = 0; }
        public void PlayOneShot(AudioClip clip) { if (clip != null) oneShots.Add((clip, clip.length)); }

        internal void Tick(float dt)
        {
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                float left = oneShots[i].left - dt;
                if (left <= 0) oneShots.RemoveAt(i); else oneShots[i] = (oneShots[i].clip, left);
            }
            if (!playing) return;
            played += dt;
            if (!loop && played >= clip.length) { playing = false; played = 0; }
        }
    }
}
