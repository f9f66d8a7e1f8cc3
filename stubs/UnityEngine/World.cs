// Stand-in for the engine's player loop: the objects of the scene, their lifecycle (Awake, OnEnable,
// Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), Invoke, coroutines, Instantiate,
// Destroy at the end of the frame, and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Holds every registered object and runs the frame. Frame advances Time and runs pending
    /// Starts. It then runs as many FixedUpdate and physics steps as the accumulated time allows,
    /// then Update, due Invokes, coroutines, LateUpdate and end-of-frame coroutines. Last come the
    /// queued destroys, the input reset and any pending scene load. Lifecycle calls go by name
    /// through Call, which caches the looked-up method per type and adds exceptions to Host.errors.
    /// While building is above zero, as during Instantiate, Runs is false, so Awake and OnEnable
    /// wait until the whole copy is wired.
    /// </summary>
    internal static class World
    {
        internal class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float at;
            public float repeat;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroy_queue = new List<Object>();
        static readonly List<(Object obj, float at)> delayed_destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int building;
        static float fixed_accumulator;

        internal static void Clear()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            invokes.Clear();
            coroutines.Clear();
            destroy_queue.Clear();
            delayed_destroys.Clear();
            fixed_accumulator = 0;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => !g.destroyed && !g.inert).ToList();
        }

        internal static List<Collider2D> LiveColliders()
        {
            return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .OfType<Collider2D>().Where(c => c.enabled && !c.destroyed).ToList();
        }

        static bool Runs(GameObject go)
        {
            return building == 0 && !go.destroyed && !go.inert && go.activeInHierarchy;
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour b && Runs(c.gameObject))
                Activate(b);
        }

        static void Activate(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled_flag && !b.destroyed && b.gameObject.activeInHierarchy)
                Call(b, "OnEnable");
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject g in Subtree(child.gameObject))
                    yield return g;
        }

        internal static void ActiveChanged(GameObject go, bool was_active)
        {
            if (building > 0 || go.inert)
                return;
            bool now = go.activeInHierarchy;
            if (now == was_active)
                return;
            foreach (GameObject g in Subtree(go).ToList())
            {
                if (now != g.activeInHierarchy)
                    continue;
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.destroyed)
                        continue;
                    if (now)
                        Activate(b);
                    else
                    {
                        if (b.enabled_flag)
                            Call(b, "OnDisable");
                        coroutines.RemoveAll(c => c.owner == b);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour b && Runs(b.gameObject) && b.awoken)
                Call(b, behaviour.enabled_flag ? "OnEnable" : "OnDisable");
        }

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = m;
            return m;
        }

        // Calls a script's method by name as the engine does; an exception is logged and the frame goes on.
        internal static object Call(MonoBehaviour b, string name, object arg = null, bool has_arg = false)
        {
            MethodInfo m = Find(b.GetType(), name);
            if (m == null)
                return null;
            try
            {
                object result = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { has_arg ? arg : null } : null);
                if (result is IEnumerator routine && name == "Start")
                    StartCoroutine(b, routine, null);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Host.errors.Add(e.InnerException);
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        internal static void SendMessage(GameObject go, string name, object arg, bool has_arg)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed)
                    Call(b, name, arg, has_arg);
        }

        // ---- the frame ----

        static IEnumerable<MonoBehaviour> Running()
        {
            return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .OfType<MonoBehaviour>().Where(b => b.enabled_flag && b.awoken).ToList();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in Running())
            {
                if (b.started || b.destroyed || !b.isActiveAndEnabled)
                    continue;
                b.started = true;
                Call(b, "Start");
            }
        }

        static void CallAll(string name)
        {
            foreach (MonoBehaviour b in Running())
                if (b.started && !b.destroyed && b.isActiveAndEnabled)
                    Call(b, name);
        }

        internal static void Frame(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            RunStarts();
            fixed_accumulator += Time.deltaTime;
            float frame_delta = Time.deltaTime;
            // There is no cap on the steps per frame here; Unity limits them through
            // Time.maximumDeltaTime, so a long dt gives more FixedUpdate calls in this stub than
            // in the engine.
            while (fixed_accumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixed_accumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frame_delta;

            CallAll("Update");
            RunInvokes();
            RunCoroutines(false);
            CallAll("LateUpdate");
            RunCoroutines(true);

            foreach (var d in delayed_destroys.Where(d => d.at <= Time.time).ToList())
            {
                delayed_destroys.Remove(d);
                DestroyNow(d.obj);
            }
            foreach (Object o in destroy_queue.ToList())
                DestroyNow(o);
            destroy_queue.Clear();

            Input.touches_now = new Touch[0];
            Input.mouse_set = false;
            Array.Clear(Input.mouse_down, 0, 3);
            Array.Clear(Input.mouse_up, 0, 3);
            Input.keys_down.Clear();

            if (SceneManager.pending != null)
                LoadPendingScene();
        }

        static void LoadPendingScene()
        {
            string name = SceneManager.pending;
            SceneManager.pending = null;
            foreach (GameObject go in SceneObjects().Where(g => g.transform.parent == null && !g.keep_on_load).ToList())
                DestroyNow(go);
            SceneManager.active_name = name;
            SceneManager.RaiseLoaded();
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry i in invokes.Where(i => i.at <= Time.time).OrderBy(i => i.at).ToList())
            {
                if (!invokes.Contains(i))
                    continue;
                if (i.repeat >= 0)
                    i.at += Math.Max(i.repeat, 1e-4f);
                else
                    invokes.Remove(i);
                if (i.target.destroyed)
                {
                    invokes.Remove(i);
                    continue;
                }
                Call(i.target, i.method);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            Coroutine c = new Coroutine { owner = owner, method = method };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void RunCoroutines(bool end_of_frame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!coroutines.Contains(c) || c.wait_end_of_frame != end_of_frame || c.last_frame == Time.frameCount)
                    continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(c);
                    continue;
                }
                if (c.wait_until > Time.time || (c.wait_for != null && !c.wait_for.done))
                    continue;
                Step(c);
            }
        }

        static void Step(Coroutine c)
        {
            c.last_frame = Time.frameCount;
            c.wait_end_of_frame = false;
            c.wait_until = 0;
            c.wait_for = null;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Host.errors.Add(e);
                    Debug.LogError(e);
                    more = false;
                    c.stack.Clear();
                    break;
                }
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                // Any other yielded value, WaitForFixedUpdate included, just resumes on the next
                // frame after Update; Unity resumes a WaitForFixedUpdate after the physics step.
                if (y is WaitForSeconds w)
                    c.wait_until = Time.time + w.seconds;
                else if (y is WaitForEndOfFrame)
                    c.wait_end_of_frame = true;
                else if (y is Coroutine other)
                    c.wait_for = other;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
                return;
            if (t > 0)
                delayed_destroys.Add((obj, Time.time + t));
            else if (!destroy_queue.Contains(obj))
                destroy_queue.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = Subtree(go).ToList();
                bool runs = !go.inert;
                foreach (GameObject g in tree)
                    foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                    {
                        if (runs && g.activeInHierarchy && b.enabled_flag && b.awoken)
                            Call(b, "OnDisable");
                    }
                foreach (GameObject g in tree)
                    foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                        if (runs && b.awoken)
                            Call(b, "OnDestroy");
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components)
                        Forget(c);
                    objects.Remove(g);
                }
                if (go.transform.parent_t != null)
                    go.transform.parent_t.children.Remove(go.transform);
                go.transform.parent_t = null;
            }
            else if (obj is Transform)
            {
                // Unity refuses to destroy a Transform and logs an error; this stub destroys the
                // whole GameObject instead.
                DestroyNow(((Transform)obj).gameObject);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b && Runs(b.gameObject) && b.awoken)
                {
                    if (b.enabled_flag)
                        Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
                Forget(c);
                c.game_object.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            invokes.RemoveAll(i => i.target == (object)c);
            coroutines.RemoveAll(r => r.owner == (object)c);
        }

        // ---- instantiate ----

        internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation, Transform parent, bool world_space) where T : Object
        {
            if (ReferenceEquals(original, null))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
                // This is a shallow copy that also copies non-serialized fields and shares
                // reference fields; Unity copies such an object through serialization.
                return (T)clone.Invoke(original, null);
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            building++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    CopyFields(pair.Key, pair.Value, map);
                Transform t = copy.transform;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                    if (world_space && position == null)
                    {
                        t.position = source.transform.position;
                        t.rotation = source.transform.rotation;
                    }
                }
                else
                {
                    t.localPosition = source.transform.position;
                    t.localRotation = source.transform.rotation;
                }
                if (position != null)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
            }
            finally
            {
                building--;
            }

            if (Runs(copy))
                foreach (GameObject g in Subtree(copy).ToList())
                    if (g.activeInHierarchy)
                        foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                            if (!b.destroyed)
                                Activate(b);

            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform.GetType());
            map[source] = copy;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active_self = source.active_self;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1))
            {
                if (c.destroyed)
                    continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.parent_t = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            return copy;
        }

        // The engine copies what it serializes: public and [SerializeField] fields of scripts, and the
        // settings of its own components. References inside the copied tree lead to the copies.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is GameObject)
                return;
            bool script = from is MonoBehaviour;
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool engine_field = t.Assembly == typeof(World).Assembly;
                    if (t == typeof(Transform) && f.Name != "localPosition" && f.Name != "localRotation" && f.Name != "localScale")
                        continue;
                    if (t == typeof(MonoBehaviour))
                        continue;
                    if (script && !engine_field && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    if (f.IsNotSerialized || f.IsLiteral)
                        continue;
                    object value = f.GetValue(from);
                    if (!Copyable(f.FieldType, script && !engine_field))
                        continue;
                    // Plain class objects in a script field, also inside arrays and lists, end up
                    // shared with the original here. Unity's serializer gives the copy its own
                    // instances, and it leaves fields it cannot serialize, such as dictionaries,
                    // as the new script's initializers set them.
                    f.SetValue(to, Remap(value, map));
                }
            }
        }

        static bool Copyable(Type type, bool script_field)
        {
            if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsArray)
                return true;
            return script_field && !typeof(Delegate).IsAssignableFrom(type);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}
