// Stand-in for Unity's engine (not Unity): the host's part, used by the example and the tests only.
// It runs frames, loads the levels registered in build order, feeds input and reads back what the game drew and played.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> pendingAwake = new List<Component>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int pendingLevel = -1;
        static readonly List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();

        /// <summary>Exceptions thrown by the game's scripts; like Unity, a frame logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static int Frame { get; private set; }

        /// <summary>Registers a level, in build order, as a builder that makes its objects.</summary>
        public static void AddLevel(string name, Action build) { levels.Add(new KeyValuePair<string, Action>(name, build)); }

        internal static int LevelIndex(string name)
        {
            for (int i = 0; i < levels.Count; i++)
                if (levels[i].Key == name) return i;
            Debug.Log("Level '" + name + "' couldn't be loaded");
            return -1;
        }

        /// <summary>Loads the first registered level now.</summary>
        public static void LoadFirstLevel() { Load(0); }

        static void Load(int index)
        {
            if (index < 0 || index >= levels.Count) return;
            DestroyAll();
            Physics.Reset();
            Application.loadedLevel = index;
            Application.loadedLevelName = levels[index].Key;
            levels[index].Value();
        }

        /// <summary>Keeps a built object out of the loop, physics and Find; Instantiate makes live copies of it.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.prefab = true;
            foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
            return go;
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>One frame: Awake, Start, FixedUpdate and the physics step (not while paused), Update, OnGUI as a layout pass and a repaint pass, destroys, a pending level load.</summary>
        public static void Step()
        {
            // Here FixedUpdate and Physics.Step run exactly once per frame with Time.deltaTime.
            // Unity instead runs FixedUpdate zero or more times per frame on its own fixed
            // timestep.
            if (Time.timeScale != 0)
            {
                RunStarts();
                Broadcast("FixedUpdate");
                Physics.Step(Time.deltaTime);
            }
            RunStarts();
            Broadcast("Update");
            GUI.repaint = false;
            Broadcast("OnGUI");
            GUI.repaint = true;
            GUI.records.Clear();
            Broadcast("OnGUI");
            RunDestroys();
            if (pendingLevel >= 0)
            {
                int level = pendingLevel;
                pendingLevel = -1;
                Load(level);
            }
            Input.lastKeys = new HashSet<KeyCode>(Input.keys);
            Input.lastButtons = new HashSet<string>(Input.buttons);
            Input.lastMouse = Input.mouse;
            Frame++;
        }

        static bool Live(Component c)
        {
            return !c.destroyed && !c.gameObject.prefab && c.gameObject.activeInHierarchy;
        }

        static bool Enabled(Component c)
        {
            Behaviour b = c as Behaviour;
            return Live(c) && (b == null || b.enabled);
        }

        /// <summary>Wakes the pending components; those of inactive objects wait until their object is activated.</summary>
        internal static void RunAwakes() { Wake(p => p.gameObject.activeInHierarchy || p.gameObject.prefab || p.destroyed); }

        /// <summary>SetActive(true) wakes the waiting components of the object and its children, as Unity does; Start follows before their next frame.</summary>
        internal static void Activated(GameObject go) { Wake(p => p.gameObject.activeInHierarchy && Below(p.transform, go.transform)); }

        static void Wake(Predicate<Component> ready)
        {
            Component c;
            while ((c = pendingAwake.Find(ready)) != null)
            {
                pendingAwake.Remove(c);
                Awake(c);
            }
        }

        static bool Below(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
                if (t == root) return true;
            return false;
        }

        internal static void Awake(Component c)
        {
            if (c.awoken || c.gameObject.prefab || c.destroyed) return;
            if (!c.gameObject.activeInHierarchy) { pendingAwake.Add(c); return; }
            c.awoken = true;
            if (c is MonoBehaviour) Messages.Invoke(c, "Awake", null);
        }

        static void RunStarts()
        {
            RunAwakes();
            foreach (Component c in Behaviours())
                if (!c.started && c.awoken && Enabled(c))
                {
                    c.started = true;
                    Messages.Invoke(c, "Start", null);
                }
        }

        static List<Component> Behaviours()
        {
            List<Component> list = new List<Component>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.prefab)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour) list.Add(c);
            return list;
        }

        static void Broadcast(string message)
        {
            foreach (Component c in Behaviours())
                if (c.started && Enabled(c)) Messages.Invoke(c, message, null);
        }

        /// <summary>Collision, trigger and sent messages reach disabled behaviours too.</summary>
        internal static void Message(GameObject go, string message, object arg)
        {
            if (go.destroyed || go.prefab) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Messages.Invoke(c, message, arg);
        }

        internal static void Run(Component c, MethodInfo m, object[] args)
        {
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in objects)
                if (!go.destroyed && !go.prefab && go.activeInHierarchy)
                    foreach (Component c in go.components)
                    {
                        Collider col = c as Collider;
                        if (col != null && !col.destroyed && col.enabled) list.Add(col);
                    }
            return list;
        }

        static void DestroyAll()
        {
            pendingDestroy.AddRange(objects);
            RunDestroys();
        }

        static void RunDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            if (go == null)
            {
                Component c = (Component)o;
                if (c.awoken && c is MonoBehaviour) Messages.Invoke(c, "OnDestroy", null);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (Component c in go.components.ToArray())
                if (c.awoken && c is MonoBehaviour) Messages.Invoke(c, "OnDestroy", null);
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
            Transform parent = go.transform.parent;
            if (parent != null) parent.children.Remove(go.transform);
            objects.Remove(go);
        }

        // ---- input ----
        public static void SetKey(KeyCode key, bool down) { if (down) Input.keys.Add(key); else Input.keys.Remove(key); }
        public static void SetButton(string name, bool down) { if (down) Input.buttons.Add(name); else Input.buttons.Remove(name); }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetMouse(Vector3 position, bool leftDown) { Input.mousePosition = position; Input.mouse = leftDown; }
        public static void SetTouches(params Touch[] touches) { Input.touchList = touches; }
        public static Touch Touch(int fingerId, float x, float y, TouchPhase phase) { return new Touch { fingerId = fingerId, position = new Vector2(x, y), phase = phase }; }

        public static void SetScreen(int width, int height, float dpi) { Screen.width = width; Screen.height = height; Screen.dpi = dpi; }

        // ---- output ----
        /// <summary>What the game's GUI calls recorded in the last frame's repaint pass.</summary>
        public static IList<GuiRecord> Gui { get { return GUI.records.AsReadOnly(); } }
        public static IList<AudioClip> Played(AudioSource source) { return source.played.AsReadOnly(); }
        public static int Stops(AudioSource source) { return source.stops; }

        /// <summary>Destroys everything and puts the engine back as it starts, for the next test.</summary>
        public static void Reset()
        {
            DestroyAll();
            objects.Clear();
            pendingAwake.Clear();
            pendingLevel = -1;
            levels.Clear();
            Errors.Clear();
            Physics.Reset();
            Physics.gravity = new Vector3(0, -9.81f, 0);
            PlayerPrefs.ints.Clear();
            Input.keys.Clear(); Input.lastKeys.Clear(); Input.buttons.Clear(); Input.lastButtons.Clear(); Input.axes.Clear();
            Input.mouse = Input.lastMouse = false;
            Input.mousePosition = Vector3.zero;
            Input.touchList = new Touch[0];
            Time.timeScale = 1;
            SetScreen(1280, 720, 0);
            GUI.records.Clear();
            GUI.color = Color.white;
            Application.loadedLevelName = null;
            Application.loadedLevel = 0;
            Random.rng = new System.Random(1);
            Frame = 0;
        }
    }

    /// <summary>Copies an object with its children and components; references inside the copied hierarchy point at the copy.</summary>
    internal static class Cloner
    {
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, null, map);
            copy.name = original.name + "(Clone)";
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                Component c = pair.Value as Component;
                if (c != null) { Host.pendingAwake.Remove(c); Host.Awake(c); }
            }
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(original.name);
            go.tag = original.tag;
            go.layer = original.layer;
            go.SetActive(original.activeSelf);
            map[original] = go;
            map[original.transform] = go.transform;
            if (parent != null) go.transform.parent = parent;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = go.AddComponent(c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in original.transform.children)
                CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>
        /// Copies every field of engine types but only public fields of the game's types, so
        /// private fields marked SerializeField are skipped. Objects of plain classes are shared
        /// rather than copied; only arrays and lists are rebuilt. Unity's Instantiate copies
        /// serialized private fields and serializable plain objects.
        /// </summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool stand = t.Assembly == typeof(Object).Assembly;
                    if (!stand && !f.IsPublic) continue;
                    if (f.IsInitOnly || f.Name.Contains("k__BackingField")) continue;
                    f.SetValue(to, Copy(f.GetValue(from), map));
                }
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
            System.Collections.IList list = value as System.Collections.IList;
            if (list == null) return value;
            if (value is Array)
            {
                Array a = (Array)((Array)value).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Copy(a.GetValue(i), map), i);
                return a;
            }
            System.Collections.IList copy = (System.Collections.IList)Activator.CreateInstance(value.GetType());
            foreach (object item in list) copy.Add(Copy(item, map));
            return copy;
        }
    }
}
