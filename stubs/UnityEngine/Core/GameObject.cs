// Stand-in for the Unity engine (UnityEngine): GameObject (components, active state, tags, Find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        private Transform transformRef;
        private bool activeSelfFlag = true;
        private string tagValue = "Untagged";
        internal int SceneHandle;
        internal bool Registered;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, true) { }

        public GameObject(string name, params Type[] components) : this(name, components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0, true)
        {
            if (components == null) return;
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        private GameObject(string name, bool rect, bool register)
        {
            RawName = name;
            Transform t = rect ? new RectTransform() : new Transform();
            transformRef = t;
            ComponentList.Add(t);
            t.gameObjectRef = this;
            SceneHandle = SceneManagement.SceneManager.ActiveHandle;
            EngineLoop.Register(this);
        }

        internal static GameObject CreateDetached(string name, bool rect) { return new GameObject(name, rect, true); }

        public new string name { get { return RawName; } set { RawName = value; } }

        public Transform transform { get { return transformRef; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any int is stored as the layer here, whereas Unity accepts only layers 0 to 31 and logs
        /// an error for any other value.
        /// </summary>
        public int layer { get; set; }

        // The project's tags (the engine's built-in ones plus those the host registered), or null
        // while the host has registered none: then every tag is taken as defined.
        private static volatile HashSet<string> projectTags;

        private static readonly string[] BuiltInTags = { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };

        /// <summary>
        /// Stand-in only: sets the project's own tags as the project's Tags &amp; Layers settings would
        /// (the built-in tags are always defined); null takes every tag as defined again.
        /// </summary>
        public static void SetProjectTags(IEnumerable<string> tags)
        {
            if (tags == null) { projectTags = null; return; }
            HashSet<string> set = new HashSet<string>(BuiltInTags, StringComparer.Ordinal);
            foreach (string t in tags)
            {
                if (string.IsNullOrEmpty(t)) throw new ArgumentException("A tag has no name.", "tags");
                set.Add(t);
            }
            projectTags = set;
        }

        private static bool IsTagDefined(string tag)
        {
            HashSet<string> set = projectTags;
            return set == null || (tag != null && set.Contains(tag));
        }

        private static void RequireTag(string tag)
        {
            if (!IsTagDefined(tag)) throw new UnityException("Tag: " + tag + " is not defined.");
        }

        public string tag
        {
            get { return tagValue; }
            set
            {
                string t = string.IsNullOrEmpty(value) ? "Untagged" : value;
                RequireTag(t);
                tagValue = t;
            }
        }

        public bool CompareTag(string tag)
        {
            if (IsTagDefined(tag)) return tagValue == tag;
            Debug.LogError("Tag: " + tag + " is not defined.");
            return false;
        }

        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = transformRef; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfFlag) return false;
                return true;
            }
        }

        [Obsolete("use activeSelf/activeInHierarchy")]
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(transform.root.gameObject.SceneHandle); } }

        internal void MoveToScene(int handle)
        {
            SceneHandle = handle;
        }

        internal void SetActiveSilently(bool value) { activeSelfFlag = value; }

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfFlag == value) return;
            bool before = activeInHierarchy;
            if (!value && before) RunDeactivation();
            activeSelfFlag = value;
            if (value && activeInHierarchy) RunActivation();
        }

        // Awake (first time) and OnEnable for this object and its active children.
        internal void RunActivation()
        {
            foreach (Component c in ComponentList.ToArray())
            {
                if (destroyed || !activeSelfFlag) return;
                if (c.destroyed) continue;
                c.OnGameObjectActivated();
            }
            foreach (Transform child in transformRef.ChildrenSnapshot())
                if (child.gameObject.activeSelfFlag && !child.gameObject.destroyed) child.gameObject.RunActivation();
        }

        internal void RunDeactivation()
        {
            foreach (Transform child in transformRef.ChildrenSnapshot())
                if (child.gameObject.activeSelfFlag && !child.gameObject.destroyed) child.gameObject.RunDeactivation();
            foreach (Component c in ComponentList.ToArray())
                if (!c.destroyed) c.OnGameObjectDeactivated();
        }

        // --- components ---

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (destroyed) return null;
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (componentType == typeof(RectTransform) && !(transformRef is RectTransform)) ReplaceTransformWithRect();
                return transformRef;
            }
            if (componentType.IsAbstract) throw new ArgumentException("Cannot add an abstract component: " + componentType);
            foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent rc = (RequireComponent)a;
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null && !req.IsAbstract) AddComponent(req);
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true))
            {
                Component existing = GetComponent(componentType);
                if (existing != null && existing.GetType() == componentType) return null;
            }
            Component c = (Component)ObjectCloner.NewInstance(componentType);
            AttachComponent(c);
            if (activeInHierarchy) c.OnGameObjectActivated();
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.gameObjectRef = this;
            ComponentList.Add(c);
        }

        private void ReplaceTransformWithRect()
        {
            Transform old = transformRef;
            RectTransform rt = new RectTransform();
            rt.gameObjectRef = this;
            rt.TakeOver(old);
            transformRef = rt;
            ComponentList[ComponentList.IndexOf(old)] = rt;
            old.destroyed = true;
        }

        internal void RemoveComponent(Component c) { ComponentList.Remove(c); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in ComponentList)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in ComponentList)
                if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && !(component is Object && !(Object)(object)component);
        }

        public T[] GetComponents<T>() { return ToTypedArray<T>(CollectOwn(typeof(T))); }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in CollectOwn(typeof(T))) results.Add((T)(object)c);
        }

        public Component[] GetComponents(Type type) { return CollectOwn(type).ToArray(); }

        public void GetComponents(Type type, List<Component> results)
        {
            results.Clear();
            results.AddRange(CollectOwn(type));
        }

        private List<Component> CollectOwn(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in ComponentList)
                if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> found = CollectChildren(type, includeInactive, true);
            return found.Count > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return ToTypedArray<T>(CollectChildren(typeof(T), includeInactive, false)); }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (Component c in CollectChildren(typeof(T), includeInactive, false)) results.Add((T)(object)c);
        }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return CollectChildren(type, includeInactive, false).ToArray(); }

        private List<Component> CollectChildren(Type type, bool includeInactive, bool firstOnly)
        {
            List<Component> list = new List<Component>();
            CollectChildren(this, type, includeInactive, firstOnly, list);
            return list;
        }

        private static void CollectChildren(GameObject go, Type type, bool includeInactive, bool firstOnly, List<Component> list)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return;
            foreach (Component c in go.ComponentList)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                    if (firstOnly) return;
                }
            }
            foreach (Transform child in go.transformRef.ChildrenSnapshot())
            {
                CollectChildren(child.gameObject, type, includeInactive, firstOnly, list);
                if (firstOnly && list.Count > 0) return;
            }
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }

        public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = transformRef; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<Component> list = new List<Component>();
            for (Transform t = transformRef; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.CollectOwn(typeof(T)));
            return ToTypedArray<T>(list);
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInParent<T>(includeInactive));
        }

        private static T[] ToTypedArray<T>(List<Component> list)
        {
            T[] arr = new T[list.Count];
            for (int i = 0; i < arr.Length; i++) arr[i] = (T)(object)list[i];
            return arr;
        }

        // --- messages ---

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in ComponentList.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                received |= MessageCache.SendMessage(mb, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

        /// <summary>
        /// The options argument is ignored here: each object up the chain is sent
        /// DontRequireReceiver, so a message that nothing receives logs nothing, whereas Unity logs
        /// an error for it when RequireReceiver is given.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            for (Transform t = transformRef; t != null; t = t.parent)
                t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        /// <summary>
        /// The options argument only matters for the early return on an inactive object: this
        /// object and every child get DontRequireReceiver, so no missing-receiver error is ever
        /// logged, whereas Unity logs one when RequireReceiver is given.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in transformRef.ChildrenSnapshot())
                child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        // --- finding ---

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                bool rooted = name.StartsWith("/");
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? null : path.Substring(slash + 1);
                foreach (GameObject go in EngineLoop.LiveGameObjects())
                {
                    if (!go.activeInHierarchy || go.name != first) continue;
                    if (rooted && go.transform.parent != null) continue;
                    if (rest == null) return go;
                    Transform t = go.transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in EngineLoop.LiveGameObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            RequireTag(tag);
            foreach (GameObject go in EngineLoop.LiveGameObjects())
                if (go.tagValue == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            RequireTag(tag);
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in EngineLoop.LiveGameObjects())
                if (go.tagValue == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }

        // --- destruction ---

        internal bool destroying;

        internal override void DestroyNow()
        {
            if (destroyed) return;
            destroying = true;
            if (activeInHierarchy) RunDeactivation();
            // The object's own components go first, while its children are still there, then the children;
            // each one's OnDestroy still finds the others on the object, as the engine keeps them until all are done.
            Component[] own = ComponentList.FindAll(c => !(c is Transform)).ToArray();
            foreach (Component c in own) c.Destroying();
            foreach (Component c in own) c.DestroyNow();
            foreach (Transform child in transformRef.ChildrenSnapshot()) child.gameObject.DestroyNow();
            Transform oldParent = transformRef.parent;
            transformRef.DetachFromParent();
            if (oldParent != null) oldParent.ChildrenChanged();
            destroyed = true;
            transformRef.destroyed = true;
            EngineLoop.Unregister(this);
        }
    }
}
