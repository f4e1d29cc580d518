// Stand-in for the game engine, which is not rebuilt: the scene objects, components, messages and
// coroutines that the game's scripts call, run frame by frame by the host (the example or a test)
// through Host. Only the members the game calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// A destroyed object compares equal to null, as the engine's objects do.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.m_destroyed, bNull = (object)b == null || b.m_destroyed;
            return aNull || bNull ? aNull && bNull : (object)a == (object)b;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, position, rotation);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, null, null); }

        /// <summary>
        /// Copies the whole hierarchy with its components' public fields; a field that points inside
        /// the copied hierarchy is pointed at the copy. The copy wakes once it is placed.
        /// </summary>
        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Copy(src, map);
            foreach (Component c in map.Values.OfType<Component>())
            {
                // Only public fields are copied here, while Unity also copies private fields
                // marked SerializeField.
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    Object o = f.GetValue(c) as Object;
                    if ((object)o != null && map.ContainsKey(o))
                        f.SetValue(c, map[o]);
                }
            }
            if (position.HasValue) copy.transform.localPosition = position.Value;
            if (rotation.HasValue) copy.transform.localRotation = rotation.Value;
            copy.transform.Link(parent);
            GameObject.Refresh(copy);
            return map[original];
        }

        static GameObject Copy(GameObject src, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name here, while Unity appends "(Clone)" to the name of
            // an instantiated copy.
            GameObject go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.m_local = src.transform.m_local;
            go.transform.localScale = src.transform.localScale;
            go.transform.localRotation = src.transform.localRotation;
            if (src.transform is RectTransform)
                ((RectTransform)go.transform).sizeDelta = ((RectTransform)src.transform).sizeDelta;
            foreach (Component c in src.m_components.Skip(1))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType());
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    f.SetValue(n, f.GetValue(c));
                go.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.m_children)
                Copy(child.gameObject, map).transform.Link(go.transform);
            go.m_active = src.m_active;
            return go;
        }

        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            // Destroy takes effect at once here, while Unity defers it to the end of the frame. A
            // component passed in is ignored here, while Unity removes that component from its
            // object.
            if (go == null)
                return;
            foreach (GameObject g in go.Tree(false).ToList())
            {
                foreach (Component c in g.m_components)
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && b.m_enabled)
                        b.Disable();
                    if (b != null && b.m_awake)
                        b.Send("OnDestroy");
                    c.m_destroyed = true;
                }
                g.m_destroyed = true;
                GameObject.s_all.Remove(g);
            }
            go.transform.Link(null);
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.s_all.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components).OfType<T>().ToArray();
        }

        public static void print(object message) { Console.WriteLine(message); }
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> s_all = new List<GameObject>();
        internal List<Component> m_components = new List<Component>();
        internal bool m_active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            s_all.Add(this);
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type t in components.Where(t => t != typeof(RectTransform)))
                AddComponent(t);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get { return m_active; } }

        internal bool activeInHierarchy
        {
            get { return m_active && !m_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_active == value)
                return;
            m_active = value;
            Refresh(this);
        }

        internal void Attach(Component c)
        {
            c.m_go = this;
            m_components.Add(c);
            if (c is Transform)
                transform = (Transform)c;
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null)
                    AddComponent(r.type);
            Component c = (Component)Activator.CreateInstance(type);
            Attach(c);
            Refresh(this);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return m_components.FirstOrDefault(type.IsInstanceOfType); }

        public T GetComponent<T>() where T : class { return m_components.OfType<T>().FirstOrDefault(); }

        public T GetComponentInChildren<T>() where T : class { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>
        /// This object's components and those of its active descendants.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : class
        {
            return Tree(true).SelectMany(g => g.m_components).OfType<T>().ToArray();
        }

        internal IEnumerable<GameObject> Tree(bool activeOnly)
        {
            yield return this;
            foreach (Transform child in transform.m_children.ToList())
                if (!activeOnly || child.gameObject.m_active)
                    foreach (GameObject g in child.gameObject.Tree(activeOnly))
                        yield return g;
        }

        public static GameObject Find(string name)
        {
            // Only an exact name matches here, while Unity's Find also takes a slash-separated
            // path through the hierarchy.
            return s_all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// Calls the named method on every script of this object that has it.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            // A message that no script answers passes silently here, while Unity's SendMessage
            // logs an error for it by default.
            foreach (MonoBehaviour b in m_components.OfType<MonoBehaviour>().ToList())
                b.Send(methodName, value);
        }

        /// <summary>
        /// Wakes and enables the scripts under root that are now active, and disables those that no
        /// longer are. All of a hierarchy's flags are set before the first script wakes.
        /// </summary>
        internal static void Refresh(GameObject root)
        {
            foreach (MonoBehaviour b in root.Tree(false).SelectMany(g => g.m_components).OfType<MonoBehaviour>().ToList())
            {
                bool on = b.gameObject.activeInHierarchy;
                if (on && !b.m_enabled)
                {
                    if (!b.m_awake)
                    {
                        b.m_awake = true;
                        b.Send("Awake");
                        if (!b.gameObject.activeInHierarchy)
                            continue;
                    }
                    b.m_enabled = true;
                    b.Send("OnEnable");
                }
                else if (!on && b.m_enabled)
                {
                    b.Disable();
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_go;

        public GameObject gameObject { get { return m_go; } }

        public Transform transform { get { return m_go.transform; } }

        public override string name { get { return m_go.name; } set { m_go.name = value; } }

        public T GetComponent<T>() where T : class { return m_go.GetComponent<T>(); }

        public T GetComponentInChildren<T>() where T : class { return m_go.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awake, m_enabled, m_started;
        static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// Calls a message method, private or inherited, as the engine does; nothing when absent.
        /// </summary>
        internal void Send(string message, params object[] args)
        {
            string key = GetType().FullName + "." + message;
            MethodInfo m;
            if (!s_methods.TryGetValue(key, out m))
            {
                for (Type t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(mi => mi.Name == message && mi.GetParameters().Length == args.Length);
                s_methods[key] = m;
            }
            if (m == null)
                return;
            try
            {
                m.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal void Disable()
        {
            m_enabled = false;
            foreach (Coroutine c in Host.s_coroutines.Where(c => c.m_owner == this))
                c.m_done = true;
            Send("OnDisable");
        }

        /// <summary>
        /// Runs the routine at once up to its first yield; the host resumes it on later frames.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_routine = routine, m_owner = this };
            Host.s_coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Host.s_coroutines.Where(c => c.m_routine == routine))
                c.m_done = true;
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator m_routine;
        internal MonoBehaviour m_owner;
        internal object m_wait;
        internal double m_until;
        internal int m_frame;
        internal bool m_done;

        internal bool Ready
        {
            get
            {
                Coroutine inner = m_wait as Coroutine;
                if (inner != null)
                    return inner.m_done;
                return !(m_wait is WaitForSeconds) || Time.s_time >= m_until - 1e-6;
            }
        }

        internal void Step()
        {
            m_frame = Host.s_frame;
            if (!m_routine.MoveNext())
            {
                m_done = true;
                return;
            }
            m_wait = m_routine.Current;
            if (m_wait is WaitForSeconds)
                m_until = Time.s_time + ((WaitForSeconds)m_wait).m_seconds;
        }
    }

    public sealed class WaitForSeconds
    {
        internal float m_seconds;

        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type type;

        public RequireComponent(Type type) { this.type = type; }
    }

    public class Transform : Component
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();
        internal Vector3 m_local;

        public Transform()
        {
            localScale = new Vector3(1, 1, 1);
            localRotation = new Quaternion(0, 0, 0, 1);
        }

        public Vector3 localPosition { get { return m_local; } set { m_local = value; } }

        /// <summary>
        /// The world position: the parents' positions added up (rotation and scale play no part).
        /// </summary>
        public Vector3 position
        {
            get { return m_parent == null ? m_local : m_parent.position + m_local; }
            set { m_local = m_parent == null ? value : value - m_parent.position; }
        }

        public Vector3 localScale { get; set; }

        public Quaternion localRotation { get; set; }

        public Transform parent { get { return m_parent; } set { SetParent(value); } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            Link(p);
            if (worldPositionStays)
                position = world;
            GameObject.Refresh(gameObject);
        }

        internal void Link(Transform p)
        {
            if (m_parent != null)
                m_parent.m_children.Remove(this);
            m_parent = p;
            if (p != null)
                p.m_children.Add(this);
        }

        public Transform FindChild(string name) { return m_children.FirstOrDefault(c => c.name == name); }

        public Transform GetChild(int index) { return m_children[index]; }

        public int childCount { get { return m_children.Count; } }

        public void SetAsFirstSibling()
        {
            // A transform with no parent throws here, while Unity also reorders root objects.
            m_parent.m_children.Remove(this);
            m_parent.m_children.Insert(0, this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            // This reads straight from the local position here, while Unity measures it relative
            // to the anchors' reference point, so the two differ unless anchors and pivot line up.
            get { return new Vector2(m_local.x, m_local.y); }
            set { m_local = new Vector3(value.x, value.y, m_local.z); }
        }

        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// x and y are always 0 here, while Unity offsets them by the pivot. For example, a
        /// 100-wide rect with a centred pivot has x = -50 in Unity.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }

    /// <summary>
    /// The host's part of the engine: its player loop and the unloading of everything.
    /// </summary>
    public static class Host
    {
        internal static List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static int s_frame;

        /// <summary>
        /// Runs frames of a fixed 0.02 s step: Start where due, FixedUpdate, Update, then the
        /// coroutines whose wait is over.
        /// </summary>
        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                s_frame++;
                Time.s_real += 0.02;
                Time.s_time += 0.02 * Time.timeScale;
                foreach (string message in new[] { "FixedUpdate", "Update" })
                {
                    foreach (MonoBehaviour b in GameObject.s_all.ToList().SelectMany(g => g.m_components).OfType<MonoBehaviour>().ToList())
                    {
                        if (b.m_enabled && !b.m_started)
                        {
                            b.m_started = true;
                            b.Send("Start");
                        }
                        if (b.m_enabled)
                            b.Send(message);
                    }
                }
                foreach (Coroutine c in s_coroutines.ToList())
                    if (!c.m_done && c.m_frame < s_frame && c.Ready)
                        c.Step();
                s_coroutines.RemoveAll(c => c.m_done);
            }
        }

        /// <summary>
        /// Destroys every object and sets time, the time scale and the random seed back.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject g in GameObject.s_all.Where(g => g.transform.parent == null).ToList())
                Object.Destroy(g);
            s_coroutines.Clear();
            Time.s_time = Time.s_real = 0;
            Time.timeScale = 1;
            Random.InitState(0);
        }
    }
}
