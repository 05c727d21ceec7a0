// Stand-in for the Unity engine: time, input, screen and camera, application, logging, prefs,
// resources, JSON, scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// The stack trace passed on to logMessageReceived is always empty here, where Unity passes
        /// the real one.
        /// </summary>
        public static void Log(object message) => Write(message?.ToString(), LogType.Log);
        public static void LogWarning(object message) => Write(message?.ToString(), LogType.Warning);
        public static void LogError(object message) => Write(message?.ToString(), LogType.Error);
        public static void LogException(Exception e) => Write(e.ToString(), LogType.Exception);

        static void Write(string text, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? text : $"{type}: {text}");
            Application.Raise(text, type);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 60f;
        /// <summary>
        /// This is the same value as deltaTime, since there is no timeScale here.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;
    }

    public enum KeyCode { None, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow, RightArrow, LeftArrow }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static bool mouseDown;
        public static Vector3 mousePosition { get; private set; }
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        // The host feeds these.
        public static void PressKey(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void ReleaseKey(KeyCode key) => held.Remove(key);
        public static void Touch(Vector2 screen) { mousePosition = screen; mouseDown = true; }
        internal static void EndFrame() { down.Clear(); mouseDown = false; }
        internal static void Clear() { held.Clear(); EndFrame(); }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080, where Unity reports the real window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum RenderingPath { UsePlayerSettings = -1, VertexLit, Forward, DeferredLighting, DeferredShading }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
        public bool allowHDR, allowMSAA;

        public static Camera main =>
            Engine.ActiveObjects().Where(g => g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        /// <summary>
        /// The mapping is orthographic only and ignores the camera's rotation and the orthographic
        /// flag, where Unity projects through the camera's full transform and, for a perspective
        /// camera, its field of view.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * HalfWidth, c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3(((w.x - c.x) / (2 * HalfWidth) + 0.5f) * Screen.width, ((w.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, w.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Raise(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);

        public static bool isPlaying => true;
        /// <summary>MOBILE=1 starts the program as a phone.</summary>
        public static bool isMobilePlatform { get; set; } = Environment.GetEnvironmentVariable("MOBILE") == "1";

        static string dataPath;
        /// <summary>PERSISTENT_DATA_PATH moves it; tests use a temporary folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
                        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EyeTraining");
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
            set { dataPath = value; Directory.CreateDirectory(value); PlayerPrefs.Reload(); }
        }

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Engine.quitRequested = true;
        }

        /// <summary>
        /// The address is only printed, not opened.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                foreach (var f in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                    if (File.Exists(f)) return File.ReadAllText(f).Trim();
                return Environment.MachineName;
            }
        }
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, object> Values => values ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
        internal static void Reload() => values = null;

        /// <summary>
        /// Each Set writes the whole file at once, where Unity writes to disk only on Save or when
        /// the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) ? Convert.ToSingle(v) : defaultValue;
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also writes public properties and dictionaries, which Unity's JsonUtility
        /// leaves out.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false) =>
            JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class AudioClip : Object { }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The pixel is dropped here, where Unity stores it in the texture.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>
        /// The texture and pivot are ignored here, where Unity's sprite keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit, name = "Sprite" };
        internal static Sprite FromPng(string name, byte[] png)
        {
            // width and height from the PNG header (IHDR, big-endian, bytes 16..23)
            int W(int o) => png[o] << 24 | png[o + 1] << 16 | png[o + 2] << 8 | png[o + 3];
            return new Sprite { name = name, rect = new Rect(0, 0, W(16), W(20)) };
        }
    }

    /// <summary>Reads src/Resources (copied beside the program) and the prefabs the host registered.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Dir => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return Engine.prefabs.TryGetValue(path, out var p) ? (T)(Object)p : null;
            string key = typeof(T).Name + ":" + path;
            if (cache.TryGetValue(key, out var hit)) return (T)hit;
            string name = Path.GetFileName(path), file = null;
            string[] exts = typeof(T) == typeof(Sprite) ? new[] { ".png" } : typeof(T) == typeof(AudioClip) ? new[] { ".wav" } : new[] { ".json", ".txt", ".bytes" };
            foreach (var e in exts) if (File.Exists(Path.Combine(Dir, path + e))) file = Path.Combine(Dir, path + e);
            if (file == null) return null;
            Object asset = typeof(T) == typeof(Sprite) ? Sprite.FromPng(name, File.ReadAllBytes(file))
                : typeof(T) == typeof(AudioClip) ? new AudioClip { name = name }
                : typeof(T) == typeof(TextAsset) ? new TextAsset { name = name, text = File.ReadAllText(file) } : null;
            if (asset is T) cache[key] = asset;
            return asset as T;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

        /// <summary>Loads at the end of the frame, as Unity does; an unregistered name logs Unity's error.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // The mode is ignored, so Additive acts like Single here.
            if (!Engine.RequestScene(sceneName))
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        }
    }
}
