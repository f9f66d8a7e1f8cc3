// Stand-in for the engine's platform services: Time, Input, Debug, Application, PlayerPrefs (kept in a
// file under persistentDataPath), Resources, Screen, SceneManager, Social and the Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Only None and Escape exist here, unlike Unity's full list of keys.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        internal static Touch[] touches_now = new Touch[0];
        internal static readonly bool[] mouse_down = new bool[3];
        internal static readonly bool[] mouse_held = new bool[3];
        internal static readonly bool[] mouse_up = new bool[3];
        internal static readonly HashSet<KeyCode> keys_down = new HashSet<KeyCode>();

        internal static bool mouse_set;
        static Vector3 mouse_position;

        // As on a phone, the first touch is also the mouse's button 0, unless the host set the mouse for the frame.
        static bool FromTouch(int button) { return !mouse_set && touches_now.Length > 0 && button == 0; }
        static TouchPhase Phase { get { return touches_now[0].phase; } }

        public static Vector3 mousePosition
        {
            get { return FromTouch(0) ? (Vector3)touches_now[0].position : mouse_position; }
            internal set { mouse_position = value; }
        }
        public static int touchCount { get { return touches_now.Length; } }
        public static Touch[] touches { get { return (Touch[])touches_now.Clone(); } }

        public static Touch GetTouch(int index)
        {
            return touches_now[index];
        }

        public static bool GetMouseButtonDown(int button) { return FromTouch(button) ? Phase == TouchPhase.Began : mouse_down[button]; }
        public static bool GetMouseButton(int button) { return FromTouch(button) ? Phase != TouchPhase.Ended && Phase != TouchPhase.Canceled : mouse_held[button]; }
        public static bool GetMouseButtonUp(int button) { return FromTouch(button) ? Phase == TouchPhase.Ended || Phase == TouchPhase.Canceled : mouse_up[button]; }
        public static bool GetKeyDown(KeyCode key) { return keys_down.Contains(key); }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "game-data");
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static void Quit()
        {
            // Only marks the request and saves preferences; unlike Unity, the process keeps
            // running.
            Host.quit_requested = true;
            PlayerPrefs.Save();
        }

        public static void OpenURL(string url)
        {
            // The link is only recorded, not opened as Unity would.
            Host.opened_urls.Add(url);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        internal static void Reload()
        {
            values = null;
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // Every set writes the file at once, while Unity writes preferences on Save or when
            // the app quits.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }

        public static int GetInt(string key, int default_value = 0)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : default_value;
        }

        public static float GetFloat(string key, float default_value = 0)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : default_value;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return assets.TryGetValue(path, out Object o) ? o : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object o = Load(path);
            if (o is T t)
                return t;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)))
                return go.GetComponent<T>();
            return null;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are fixed values that anyone may set, not the real display size as in
        /// Unity, where they are read-only.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { return active ?? (active = new LocalPlatform()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        // The device's own platform, where nobody signs in.
        class LocalPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }
            public bool authenticated { get { return false; } }
            public string userName { get { return ""; } }
            public string id { get { return "0"; } }

            public void Authenticate(Action<bool> callback) { callback(false); }
            public void Authenticate(ILocalUser user, Action<bool> callback) { callback(false); }
            public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
        }

        internal static void Reset()
        {
            active = null;
        }
    }

    // The Android bridge of a device with no other apps installed.
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string class_name;

        public AndroidJavaObject(string class_name, params object[] args)
        {
            this.class_name = class_name;
        }

        public T Call<T>(string method_name, params object[] args)
        {
            // Every method but getPackageManager gives default(T) here, whereas Unity calls the
            // Java method.
            if (method_name == "getPackageManager")
                return (T)(object)new AndroidJavaObject("android.content.pm.PackageManager");
            return default(T);
        }

        /// <summary>
        /// Does nothing, unlike Unity, which calls the Java method.
        /// </summary>
        public void Call(string method_name, params object[] args) { }

        public T GetStatic<T>(string field_name)
        {
            // Only currentActivity gives an object; any other field gives default(T), where Unity
            // reads the Java field.
            if (field_name == "currentActivity")
                return (T)(object)new AndroidJavaObject("android.app.Activity");
            return default(T);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string class_name) : base(class_name) { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        string userName { get; }
        string id { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void Authenticate(ILocalUser user, Action<bool> callback);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        internal static string active_name = "";
        internal static string pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene { name = active_name };
        }

        public static void LoadScene(string scene_name)
        {
            pending = scene_name;
        }

        internal static void RaiseLoaded()
        {
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        internal static void ClearHandlers()
        {
            sceneLoaded = null;
        }
    }
}
