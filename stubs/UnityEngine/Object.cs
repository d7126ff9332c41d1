// Stand-in for Unity's engine (not Unity): objects, game objects, components and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        string mName = "";
        public virtual string name { get { return mName; } set { mName = value; } }
        internal bool destroyed;

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public static bool operator ==(Object a, Object b)
        {
            // Two different destroyed objects compare equal here. Unity compares them by
            // reference, so only a destroyed object against null counts as equal.
            if (Dead(a) || Dead(b)) return Dead(a) && Dead(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = Cloner.Clone(go);
            return original is GameObject ? (Object)copy : copy.GetComponent(original.GetType());
        }

        /// <summary>Takes effect at the end of the frame: OnDestroy runs and children go too.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Host.pendingDestroy.Add(obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        public string tag = "Untagged";
        public int layer;
        bool active = true;
        internal static bool constructing;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public void SetActive(bool value)
        {
            bool waking = value && !active;
            active = value;
            if (waking) Host.Activated(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            constructing = true;
            Component c;
            try { c = (Component)Activator.CreateInstance(type); }
            finally { constructing = false; }
            c.gameObject = this;
            components.Add(c);
            Host.pendingAwake.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
        /// <summary>Like Unity, throws on a destroyed object.</summary>
        public Component GetComponent(Type type)
        {
            Alive();
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            Alive();
            foreach (Component c in components)
                if (!c.destroyed)
                    for (Type t = c.GetType(); t != null; t = t.BaseType)
                        if (t.Name == type) return c;
            return null;
        }

        void Alive()
        {
            if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : null;
        }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found) where T : Component
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (!c.destroyed && c is T) found.Add((T)c);
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, includeInactive, found);
        }

        /// <summary>
        /// This is a plain string comparison, so a tag that is not defined just gives false here.
        /// Unity instead reports that the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (!c.destroyed && c is MonoBehaviour)
                    received |= Messages.Invoke(c, methodName, value);
            // A missing receiver is only written with Debug.Log here, where Unity logs it as an
            // error.
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.Log("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>Finds a live, active object by name ("a/b" walks down from a root).</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (go.destroyed || go.prefab || !go.activeInHierarchy) continue;
                if (path.Length == 1 && go.name == name) return go;
                if (path.Length > 1 && go.transform.parent == null && go.name == path[0])
                {
                    Transform t = go.transform.Find(string.Join("/", path, 1, path.Length - 1));
                    if (t != null) return t.gameObject;
                }
            }
            return null;
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public AudioSource audio { get { return gameObject.audio; } }
        public Camera camera { get { return gameObject.camera; } }
        public Collider collider { get { return gameObject.collider; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, null, options); }
        internal bool awoken, started;
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field here, so setting it calls no OnEnable or OnDisable, as Unity does
        /// when enabled changes.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    public class WaitForSeconds
    {
        /// <summary>
        /// The seconds are ignored here. In Unity a coroutine that yields this object waits that
        /// long in scaled time.
        /// </summary>
        public WaitForSeconds(float seconds) { }
    }

    /// <summary>Finds a message method by name on a component's class and its base classes, whatever its visibility.</summary>
    internal static class Messages
    {
        static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
            cache[key] = found;
            return found;
        }

        internal static bool Invoke(Component c, string name, object arg)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            Host.Run(c, m, ps.Length == 0 ? null : new object[] { arg });
            return true;
        }
    }
}
