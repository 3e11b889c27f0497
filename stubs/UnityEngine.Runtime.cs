// Stand-in for UnityEngine's runtime services and plain components: Time (fixed steps the host sets),
// Debug (standard error), Application, PlayerPrefs (a file under persistentDataPath), Resources
// (src/Resources, art as blank placeholders), Input (what the host set for the frame), Camera (screen = world),
// Physics2D point queries, and the render, audio, animation and particle components that keep their state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
    public static class Time {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt) {
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime; timeSinceLevelLoad += deltaTime;
            frameCount++;
        }
    }

    public static class Debug {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { Chinese = 6, English = 10, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41 }

    public static class Application {
        /// <summary>The folder for saves: the environment variable GAME_DATA_PATH, else a folder under the user's data.</summary>
        public static string persistentDataPath {
            get {
                var p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "hexgame");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static bool isPlaying => true;
        public static int targetFrameRate = -1;
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
    }

    public static class PlayerPrefs {
        static Dictionary<string, JsonElement> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Values {
            get {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                return values;
            }
        }
        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        /// <summary>Forgets what was read, so the next read comes from the file (a new run of the app).</summary>
        public static void Reload() => values = null;
    }

    public class TextAsset : Object {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class Texture : Object { }
    public class Texture2D : Texture { public Texture2D(int width, int height) { } }
    public class Sprite : Object { }
    public class Material : Object { public Color color = Color.white; public Vector2 mainTextureOffset; }
    public class Font : Object { public Material material = new Material(); }
    public class AudioClip : Object { public float length; }
    public class RuntimeAnimatorController : Object { }

    public static class Resources {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Text is read from src/Resources/PATH.json (or .txt); art and sound are missing, so a blank
        /// placeholder named after the path stands in for them.</summary>
        public static Object Load(string path, Type type) {
            if (type == typeof(TextAsset)) {
                foreach (var ext in new[] { ".json", ".txt" }) {
                    var f = Path.Combine(Root, path + ext);
                    if (File.Exists(f)) return new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) };
                }
                return null;
            }
            var o = (Object)Activator.CreateInstance(type == typeof(Object) ? typeof(RuntimeAnimatorController) : type);
            o.name = Path.GetFileName(path);
            return o;
        }
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13 }

    /// <summary>What the host set for the current frame.</summary>
    public static class Input {
        public static Vector3 mousePosition;
        static bool held;
        static readonly HashSet<int> down = new HashSet<int>(), up = new HashSet<int>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => down.Contains(button);
        public static bool GetMouseButtonUp(int button) => up.Contains(button);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static void Press(Vector3 at) { mousePosition = at; held = true; down.Add(0); }
        public static void Release() { held = false; up.Add(0); }
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        internal static void EndFrame() { down.Clear(); up.Clear(); keysDown.Clear(); }
    }

    public struct Ray2D {
        public Vector2 origin, direction;
        public Ray2D(Vector2 origin, Vector2 direction) { this.origin = origin; this.direction = direction; }
    }

    public class Camera : Behaviour {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public Color backgroundColor;
        public static Camera main => (Camera)Engine.FindAll(typeof(Camera)).FirstOrDefault(c => ((Camera)c).CompareTag("MainCamera"));
        public float depth;
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
        public Vector3 WorldToViewportPoint(Vector3 p) => p;
        public Vector3 ViewportToWorldPoint(Vector3 p) => p;
    }

    public static class RectTransformUtility {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;
    }

    public struct LayerMask {
        public int value;
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Cell" };
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public class Collider2D : Behaviour {
        public Vector2 offset;
        internal virtual bool Holds(Vector2 local) => false;
        internal bool HoldsWorld(Vector2 p) {
            var s = transform.lossyScale; var c = (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
            return Holds(new Vector2(s.x != 0 ? (p.x - c.x) / s.x : 0, s.y != 0 ? (p.y - c.y) / s.y : 0));
        }
    }
    public class BoxCollider2D : Collider2D {
        public Vector2 size = Vector2.one;
        internal override bool Holds(Vector2 l) => Math.Abs(l.x) <= size.x / 2 && Math.Abs(l.y) <= size.y / 2;
    }
    public class CircleCollider2D : Collider2D {
        public float radius = 0.5f;
        internal override bool Holds(Vector2 l) => l.sqrMagnitude <= radius * radius;
    }
    public class Rigidbody2D : Component {
        public Vector2 velocity;
        public bool isKinematic;
        public void AddForce(Vector2 force) => velocity += force;
    }

    public struct RaycastHit2D {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    /// <summary>Point queries: a collider holds a point inside its box or circle; a cast with a zero
    /// direction returns the colliders that hold its origin.</summary>
    public static class Physics2D {
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = -1) =>
            Engine.FindAll(typeof(Collider2D)).Cast<Collider2D>()
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.HoldsWorld(point)).ToArray();
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) =>
            OverlapPointAll(origin).Select(c => new RaycastHit2D { collider = c }).ToArray();
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction).FirstOrDefault();
    }

    public class Renderer : Component {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material material = new Material();
        public Material sharedMaterial { get => material; set => material = value; }
    }
    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour {
        public RenderMode renderMode;
        public string sortingLayerName = "Default";
        public float scaleFactor = 1f;
        public int sortingOrder;
        public Camera worldCamera;
    }
    public class CanvasGroup : Component {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }

    public sealed class RectTransform : Transform {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying { get; private set; }
        /// <summary>The clips PlayOneShot was asked for, last one last.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
        public void PlayOneShot(AudioClip clip, float volumeScale) => oneShots.Add(clip);
    }

    public struct AnimatorStateInfo {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public abstract class StateMachineBehaviour : ScriptableObject {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>Keeps the state last played and calls the state machine behaviours held for that state.</summary>
    public class Animator : Behaviour {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public string state = "";
        /// <summary>The state machine behaviours of each state, as the controller holds them.</summary>
        public readonly Dictionary<string, List<StateMachineBehaviour>> stateBehaviours = new Dictionary<string, List<StateMachineBehaviour>>();

        AnimatorStateInfo Info => new AnimatorStateInfo { state = state };
        IEnumerable<StateMachineBehaviour> Held(string s) => stateBehaviours.TryGetValue(s, out var l) ? l.ToList() : Enumerable.Empty<StateMachineBehaviour>();

        public void Play(string stateName) => Play(stateName, 0, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) {
            foreach (var b in Held(state)) Engine.Guard(() => b.OnStateExit(this, Info, 0));
            state = stateName;
            foreach (var b in Held(state)) Engine.Guard(() => b.OnStateEnter(this, Info, 0));
        }
        public void Rebind() { state = ""; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => Info;
        internal void UpdateState() { foreach (var b in Held(state)) b.OnStateUpdate(this, Info, 0); }
    }

    public class ParticleSystem : Component {
        public bool isPlaying { get; private set; }
        public Color startColor = Color.white;
        public EmissionModule emission => new EmissionModule { system = this };
        internal bool emissionEnabled = true;
        internal float rate = 10f;
        internal Burst[] bursts = { new Burst() };
        public void Play() { isPlaying = true; foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.isPlaying = true; }
        public void Stop() { isPlaying = false; foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.isPlaying = false; }
        public void Pause() => isPlaying = false;

        public struct EmissionModule {
            internal ParticleSystem system;
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
            public float rateOverTime { get => system.rate; set => system.rate = value; }
            public Burst GetBurst(int index) => system.bursts[index];
            public void SetBurst(int index, Burst burst) => system.bursts[index] = burst;
        }
        public struct Burst { public short minCount, maxCount; }
    }

    /// <summary>Colors spread evenly over 0..1; Evaluate blends the two around the time asked for.</summary>
    public class Gradient {
        public Color[] colors = { Color.white };
        public Color Evaluate(float time) {
            float t = Mathf.Clamp01(time) * (colors.Length - 1);
            int i = Math.Min((int)t, colors.Length - 1);
            return i + 1 < colors.Length ? Color.Lerp(colors[i], colors[i + 1], t - i) : colors[i];
        }
    }
    public class AudioListener : Behaviour { }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class TextMesh : Component {
        public string text = "";
        public Font font;
        public TextAnchor anchor;
        public int fontSize;
        public Color color = Color.white;
    }
}
