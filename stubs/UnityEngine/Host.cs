// The host's own surface, which the engine has no name for: whoever plays the engine's part (a test
// or the example) resets the world, runs frames, sets the input, makes inert prefabs, puts assets at
// Resources paths and reads back what the engine recorded.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 60f;

        public static readonly List<AudioClip> played_clips = new List<AudioClip>();
        public static readonly List<string> opened_urls = new List<string>();
        public static readonly List<Exception> errors = new List<Exception>();
        public static bool quit_requested;
        public static bool pointer_over_ui;

        // A new, empty world whose saved data lives in data_path.
        public static void Reset(string data_path)
        {
            World.Clear();
            Directory.CreateDirectory(data_path);
            Application.persistentDataPath = data_path;
            Application.platform = RuntimePlatform.Android;
            PlayerPrefs.Reload();
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            Screen.width = 1920;
            Screen.height = 1080;
            SceneManager.active_name = "";
            SceneManager.pending = null;
            SceneManager.ClearHandlers();
            Resources.assets.Clear();
            Physics2D.Reset();
            Social.Reset();
            EventSystem.current = null;
            Random.InitState(1);
            played_clips.Clear();
            opened_urls.Clear();
            errors.Clear();
            quit_requested = false;
            pointer_over_ui = false;
            Touches();
        }

        // The scene that is open before the first load, as the engine opens the first scene of a build.
        public static void OpenScene(string scene_name)
        {
            SceneManager.active_name = scene_name;
        }

        public static void Frame()
        {
            World.Frame(FrameTime);
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += FrameTime)
                Frame();
        }

        // An object outside every scene that never runs, as a prefab asset is.
        public static GameObject Prefab(string name, params Type[] component_types)
        {
            GameObject go = new GameObject(name, Array.FindAll(component_types, t => typeof(Transform).IsAssignableFrom(t)));
            go.is_prefab = true;
            foreach (Type type in component_types)
                if (!typeof(Transform).IsAssignableFrom(type))
                    go.AddComponent(type);
            return go;
        }

        public static void SetResource(string path, Object asset)
        {
            Resources.assets[path] = asset;
        }

        // Input for the next frame.
        public static void Touches(params Touch[] touches)
        {
            Input.touches_now = touches;
        }

        public static void Mouse(int button, TouchPhase phase, Vector3 position)
        {
            Input.mouse_set = true;
            Input.mousePosition = position;
            Input.mouse_down[button] = phase == TouchPhase.Began;
            Input.mouse_held[button] = phase == TouchPhase.Began || phase == TouchPhase.Moved || phase == TouchPhase.Stationary;
            Input.mouse_up[button] = phase == TouchPhase.Ended || phase == TouchPhase.Canceled;
        }

        public static void Key(KeyCode key)
        {
            Input.keys_down.Add(key);
        }
    }
}
