// Stand-in for the engine's rendering, sound, animation and camera components. Nothing is drawn or
// played: each holds its values so the scripts and the tests can read them back, and the sounds
// played and the animator triggers set are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here, whatever it holds, while the engine reports the clip's
        /// own length.
        /// </summary>
        public float length = 1f;
    }

    public class AnimationClip : Object
    {
        /// <summary>
        /// Every animation clip also lasts one second here, while the engine gives the clip's own
        /// length.
        /// </summary>
        public float length = 1f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        public float startWidth = 1;
        public float endWidth = 1;

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public class TrailRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public float startRotation;
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public int play_count;

        public void Play()
        {
            isPlaying = true;
            play_count++;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// After Play, isPlaying stays true here until Stop or Pause, since no clip ever ends. In
        /// the engine it turns false when a non-looping clip finishes.
        /// </summary>
        public bool isPlaying { get; private set; }
        public bool paused;

        public void Play()
        {
            isPlaying = true;
            paused = false;
        }

        public void Stop()
        {
            isPlaying = false;
            paused = false;
        }

        public void Pause()
        {
            isPlaying = false;
            paused = true;
        }

        public static void PlayClipAtPoint(AudioClip played, Vector3 position)
        {
            // No temporary sound object is made here, unlike the engine. The clip is only appended
            // to Host.played_clips, and the position is ignored.
            Host.played_clips.Add(played);
        }

        public static void PlayClipAtPoint(AudioClip played, Vector3 position, float volume)
        {
            Host.played_clips.Add(played);
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        public readonly List<string> triggers = new List<string>();
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// Triggers pile up in the list here and are never consumed. In the engine a trigger resets
        /// once a transition uses it.
        /// </summary>
        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out bool v) && v;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Color backgroundColor;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in World.SceneObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled)
                            return c;
                    }
                return null;
            }
        }

        // Orthographic: the screen's height spans twice orthographicSize; z is the distance in front.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 local = new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(local.x / unit + Screen.width / 2f, local.y / unit + Screen.height / 2f, local.z);
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }
}
