// Plain stand-in for the rest of the engine API the scripts use (UnityEngine): saved prefs,
// resources, camera, screen, device, input, audio, animator, renderers, materials, trails,
// particles, GUI labels and attributes. State that the scripts set and read, kept for the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenu : Attribute
    {
        public string fileName, menuName;
        public int order;
    }

    /// <summary>Kept in the JSON file named by PLAYER_PREFS_FILE (default playerprefs.json).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string Path => Environment.GetEnvironmentVariable("PLAYER_PREFS_FILE") ?? "playerprefs.json";

        internal static void Reload() => values = null;

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                string saved = values == null && File.Exists(Path) ? File.ReadAllText(Path) : "";
                if (values == null)
                    values = saved.Trim() != "" ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(saved) : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        /// <summary>
        /// Each set writes the whole JSON file at once, while Unity keeps PlayerPrefs changes in
        /// memory until PlayerPrefs.Save or application quit.
        /// </summary>
        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(Path, JsonSerializer.Serialize(values));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Sprite : Object { }

    public class AudioClip : Object
    {
        public float length = 1;
    }

    public static class Resources
    {
        internal static List<(string path, Object asset)> assets = new List<(string, Object)>();

        /// <summary>Host side: registers an asset under its path, as the project's Resources folder holds it.</summary>
        public static void Register(string path, Object asset) => assets.Add((path, asset));

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            foreach (var a in assets)
                if (a.path == path && type.IsInstanceOfType(a.asset)) return a.asset;
            string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file))
                return new TextAsset { name = path, text = File.ReadAllText(file) };
            return null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static T[] LoadAll<T>(string path) where T : Object =>
            assets.Where(a => a.path.StartsWith(path + "/") && a.asset is T).Select(a => (T)a.asset).ToArray();
    }

    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float orthographicSize = 5;
        public DepthTextureMode depthTextureMode;

        public static Camera main => Host.objects.Where(o => !o.destroyed && o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float Aspect => (float)Screen.width / Screen.height;
        float HalfHeight(float depth) => depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(v.z);
            return new Vector3(0.5f + v.x / (2 * h * Aspect), 0.5f + v.y / (2 * h), v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z);
            return transform.position + transform.rotation * new Vector3((p.x - 0.5f) * 2 * h * Aspect, (p.y - 0.5f) * 2 * h, p.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at a 1080 by 1920 portrait size here, while Unity reports the real
        /// window or device resolution; Camera aspect and ScreenToViewportPoint rest on these two
        /// numbers.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum SystemLanguage { English, French, German, Spanish, Italian, Japanese, Portuguese, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>From the LANG environment variable, as the device's language setting.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                if (lang.StartsWith("zh_TW") || lang.StartsWith("zh_HK")) return SystemLanguage.ChineseTraditional;
                if (lang.StartsWith("zh")) return SystemLanguage.ChineseSimplified;
                switch (lang.Length >= 2 ? lang.Substring(0, 2) : lang)
                {
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "es": return SystemLanguage.Spanish;
                    case "it": return SystemLanguage.Italian;
                    case "ja": return SystemLanguage.Japanese;
                    case "pt": return SystemLanguage.Portuguese;
                    case "en": case "C": case "": return SystemLanguage.English;
                    default: return SystemLanguage.Unknown;
                }
            }
        }
    }

    public static class Input
    {
        static bool held;
        static int downFrame = -1;
        public static Vector3 mousePosition { get; private set; }

        /// <summary>Host side: the finger touches, moves and leaves the screen, in pixels.</summary>
        public static void Touch(float x, float y) { held = true; downFrame = Time.frameCount + 1; mousePosition = new Vector3(x, y); }
        public static void Move(float x, float y) => mousePosition = new Vector3(x, y);
        public static void Release() => held = false;
        internal static void Reset() { held = false; downFrame = -1; mousePosition = Vector3.zero; }

        public static bool GetMouseButtonDown(int button) => button == 0 && downFrame == Time.frameCount;
        public static bool GetMouseButton(int button) => button == 0 && (held || downFrame == Time.frameCount);
    }

    public static class Handheld
    {
        /// <summary>
        /// Only logs a message, while Unity makes the device vibrate.
        /// </summary>
        public static void Vibrate() => Debug.Log("Handheld.Vibrate");
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public int priority = 128;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play and Stop only flip isPlaying and make no sound, so isPlaying stays true until Stop
        /// is called. In Unity it turns false by itself once a clip that does not loop has
        /// finished.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        public string lastTrigger;
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        public void SetTrigger(string name) => lastTrigger = name;
        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetLayerWeight(int layer, float weight) => layerWeights[layer] = weight;
    }

    public class CanvasGroup : Component
    {
        public bool interactable = true;
    }

    public class Material : Object
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>A material whose shader has these properties (floats at 0, colours white).</summary>
        public Material(string name, params string[] propertyNames)
        {
            this.name = name;
            foreach (string p in propertyNames) properties[p] = 0f;
        }

        public Material(Material source)
        {
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        public bool HasProperty(string property) => properties.ContainsKey(property);
        public void SetFloat(string property, float value) => properties[property] = value;
        public float GetFloat(string property) => properties.TryGetValue(property, out object v) && v is float f ? f : 0;
        public void SetColor(string property, Color value) => properties[property] = value;
        public Color GetColor(string property) => properties.TryGetValue(property, out object v) && v is Color c ? c : Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material instance;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        /// <summary>This renderer's own copy of its shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (instance == null && sharedMaterial != null) instance = new Material(sharedMaterial);
                return instance;
            }
            set { instance = value; }
        }

        internal override void OnCloned() => instance = null;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5;
        List<(Vector3 position, float at)> points = new List<(Vector3, float)>();
        public int positionCount => points.Count;

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, points.Count);
            for (int i = 0; i < n; i++) positions[i] = points[i].position;
            return n;
        }

        // Keeps the positions of the last `time` seconds.
        internal void Tick()
        {
            if (time > 0) points.Add((transform.position, Time.time));
            points.RemoveAll(p => Time.time - p.at > time);
        }

        internal override void OnCloned() => points = new List<(Vector3, float)>();
    }

    public class ParticleSystem : Component
    {
        bool emitting = true;
        public float emissionRate;
        public bool enableEmission { get => emitting; set => emitting = value; }
        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        internal static string owner;

        /// <summary>The labels drawn in the last frame, by the drawing object's name, for the screen dump.</summary>
        public static Dictionary<string, string> labels = new Dictionary<string, string>();

        /// <summary>
        /// Draws nothing and ignores the position and style. It only stores the text under the
        /// current owner, so a second label from the same owner in one frame replaces the first.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => labels[owner] = text;
    }
}
