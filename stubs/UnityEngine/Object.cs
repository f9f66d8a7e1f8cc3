// Stand-in for the engine's object model: Object with the engine's null rule, GameObject, Component,
// Behaviour, MonoBehaviour and ScriptableObject. The lifecycle itself runs in World (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string own_name = "";

        public virtual string name { get { return own_name; } set { own_name = value; } }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool a_null = ReferenceEquals(a, null) || a.destroyed;
            bool b_null = ReferenceEquals(b, null) || b.destroyed;
            if (a_null || b_null)
                return a_null && b_null;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object obj)
        {
            World.Destroy(obj, 0);
        }

        public static void Destroy(Object obj, float t)
        {
            World.Destroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Here any object in a hierarchy marks its root to be kept. The engine keeps only root
            // objects, or components on them, and warns otherwise.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.keep_on_load = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return World.Instantiate(original, null, null, null, false);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return World.Instantiate(original, position, rotation, null, true);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return World.Instantiate(original, position, rotation, parent, true);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return World.Instantiate(original, null, null, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return World.Instantiate(original, null, null, parent, instantiateInWorldSpace);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in World.SceneObjects())
                foreach (Component c in go.components)
                    if (c is T t && go.activeInHierarchy)
                        return t;
            return null;
        }

    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active_self = true;
        internal bool keep_on_load;
        internal bool is_prefab;

        /// <summary>
        /// Any string is accepted as a tag here, while the engine throws when a tag that is not
        /// defined in the project is set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, typeof(Transform)) { }

        // A UI object names RectTransform among its components, and that becomes its transform.
        public GameObject(string name, params Type[] component_types)
        {
            this.name = name;
            Transform t = component_types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
            World.Register(this);
            foreach (Type type in component_types)
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return active_self; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.active_self)
                        return false;
                return !destroyed;
            }
        }

        // A prefab asset lives outside every scene and never runs.
        internal bool inert { get { return transform.root.gameObject.is_prefab; } }

        public void SetActive(bool value)
        {
            if (active_self == value)
                return;
            bool was = activeInHierarchy;
            active_self = value;
            World.ActiveChanged(this, was);
        }

        /// <summary>
        /// A tag that is not defined just compares false here, while the engine reports it as an
        /// error.
        /// </summary>
        public bool CompareTag(string t)
        {
            return tag == t;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            World.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    return t;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            return transform.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return transform.GetComponentsInChildren<T>();
        }

        public void SendMessage(string method_name)
        {
            World.SendMessage(this, method_name, null, true);
        }

        public void SendMessage(string method_name, object value)
        {
            World.SendMessage(this, method_name, value, true);
        }

        /// <summary>
        /// The whole name is compared here, while the engine treats a name containing '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return World.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return World.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Component : Object
    {
        internal GameObject game_object;

        // As in the engine, a destroyed component has no gameObject or transform to give.
        public GameObject gameObject
        {
            get
            {
                if (destroyed)
                    throw new MissingReferenceException("The " + GetType().Name + " has been destroyed but is still accessed.");
                return game_object;
            }
            internal set { game_object = value; }
        }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public bool CompareTag(string t)
        {
            return gameObject.tag == t;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool include_inactive)
        {
            List<T> found = new List<T>();
            Collect(transform, found, include_inactive);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found, bool include_inactive)
        {
            if (!include_inactive && !t.gameObject.activeInHierarchy && !t.gameObject.inert)
                return;
            found.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in t.children.ToArray())
                Collect(child, found, include_inactive);
        }

        public void SendMessage(string method_name)
        {
            gameObject.SendMessage(method_name);
        }

        public void SendMessage(string method_name, object value)
        {
            gameObject.SendMessage(method_name, value);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabled_flag = true;

        public bool enabled
        {
            get { return enabled_flag; }
            set
            {
                if (enabled_flag == value)
                    return;
                enabled_flag = value;
                World.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabled_flag && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public void Invoke(string method_name, float time)
        {
            World.invokes.Add(new World.InvokeEntry { target = this, method = method_name, at = Time.time + time, repeat = -1 });
        }

        public void InvokeRepeating(string method_name, float time, float repeat_rate)
        {
            World.invokes.Add(new World.InvokeEntry { target = this, method = method_name, at = Time.time + time, repeat = repeat_rate });
        }

        public void CancelInvoke()
        {
            World.invokes.RemoveAll(i => i.target == (object)this);
        }

        public void CancelInvoke(string method_name)
        {
            World.invokes.RemoveAll(i => i.target == (object)this && i.method == method_name);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return World.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string method_name)
        {
            MethodInfo m = GetType().GetMethod(method_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return World.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), method_name);
        }

        public void StopCoroutine(string method_name)
        {
            World.coroutines.RemoveAll(c => c.owner == this && c.method == method_name);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            World.coroutines.RemoveAll(c => c.owner == this && c.stack.Contains(routine));
        }

        public void StopCoroutine(Coroutine routine)
        {
            World.coroutines.Remove(routine);
        }

    }

    public class ScriptableObject : Object
    {
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float wait_until;
        internal bool wait_end_of_frame;
        internal Coroutine wait_for;
        internal bool done;
        internal int last_frame;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here, while the engine keeps it in the attribute's header
        /// field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }
}
