// Stand-in for the Unity engine (UnityEngine): Object (lifetime, null semantics, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;

        private int instanceId;
        private string objectName;
        internal bool destroyed;
        internal bool destroyQueued;

        public Object()
        {
            instanceId = nextInstanceId++;
        }

        public string name
        {
            get { return objectName ?? (this is Component && ((Component)this).gameObjectRef != null ? ((Component)this).gameObjectRef.name : GetType().Name); }
            set
            {
                Component c = this as Component;
                if (c != null && c.gameObjectRef != null) c.gameObjectRef.name = value;
                else objectName = value;
            }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return instanceId; }

        internal string RawName { get { return objectName; } set { objectName = value; } }

        public override int GetHashCode() { return instanceId; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, o);
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        private static bool IsAlive(Object o) { return (object)o != null && !o.destroyed; }

        private static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = !IsAlive(a), bNull = !IsAlive(b);
            if (aNull && bNull) return true;
            if (aNull || bNull) return false;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
        public static implicit operator bool(Object exists) { return IsAlive(exists); }

        // --- destruction ---

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            if (t > 0f)
            {
                EngineLoop.ScheduleDestroy(obj, t);
                return;
            }
            if (obj.destroyQueued) return;
            obj.destroyQueued = true;
            EngineLoop.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj)) return;
            // allowDestroyingAssets is ignored here, so any live object is destroyed at once.
            // Unity refuses to destroy an asset with DestroyImmediate unless that argument is
            // true.
            obj.DestroyNow();
        }

        public static void DestroyObject(Object obj) { Destroy(obj); }
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go == null) return;
            Transform root = go.transform.root;
            root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyOnLoadHandle);
        }

        // --- finding ---

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EnumerateObjects(type, false)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return ToArray<T>(EnumerateObjects(typeof(T), false)); }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object { return ToArray<T>(EnumerateObjects(typeof(T), includeInactive)); }

        public static Object[] FindObjectsOfType(Type type) { return ToArray<Object>(EnumerateObjects(type, false)); }

        public static Object[] FindObjectsOfType(Type type, bool includeInactive) { return ToArray<Object>(EnumerateObjects(type, includeInactive)); }

        internal static T[] ToArray<T>(IEnumerable<Object> items) where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in items) list.Add((T)o);
            return list.ToArray();
        }

        internal static IEnumerable<Object> EnumerateObjects(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                foreach (ScriptableObject so in EngineLoop.LiveScriptableObjects())
                    if (type.IsInstanceOfType(so)) yield return so;
                if (type != typeof(Object)) yield break;
            }
            foreach (GameObject go in EngineLoop.LiveGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.ComponentList)
                    if (IsAlive(c) && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // --- instantiation ---

        public static Object Instantiate(Object original) { return CloneObject(original, null, false, null); }

        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return CloneObject(original, parent, instantiateInWorldSpace, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return CloneObject(original, null, true, new KeyValuePair<Vector3, Quaternion>(position, rotation));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return CloneObject(original, parent, true, new KeyValuePair<Vector3, Quaternion>(position, rotation));
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        private static Object CloneObject(Object original, Transform parent, bool worldSpace, KeyValuePair<Vector3, Quaternion>? pose)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (sourceGo == null)
            {
                Object copy = ObjectCloner.CloneLoose(original);
                copy.RawName = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            GameObject clone = ObjectCloner.CloneTree(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            Transform t = clone.transform;
            if (pose.HasValue)
            {
                t.SetParent(parent, false);
                t.position = pose.Value.Key;
                t.rotation = pose.Value.Value;
            }
            else if (parent != null)
            {
                if (worldSpace)
                {
                    Vector3 p = sourceGo.transform.position;
                    Quaternion r = sourceGo.transform.rotation;
                    t.SetParent(parent, false);
                    t.position = p;
                    t.rotation = r;
                }
                else
                {
                    t.SetParent(parent, false);
                }
            }
            ObjectCloner.Activate(clone);
            if (original is GameObject) return clone;
            Object mapped;
            return map.TryGetValue(original, out mapped) ? mapped : clone;
        }
    }

    internal sealed class ReferenceComparer : IEqualityComparer<Object>
    {
        public static readonly ReferenceComparer Instance = new ReferenceComparer();
        public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
        public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
    }

    // Copies object trees the way the engine's Instantiate does: serialized fields are copied, references to
    // objects inside the copied tree point at the copies, the rest keeps pointing where it did.
    internal static class ObjectCloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static object NewInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        internal static Object CloneLoose(Object original)
        {
            // A material's copy holds its values, as the engine's does.
            Object copy = original is Material ? new Material((Material)original) : (Object)NewInstance(original.GetType());
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            map[original] = copy;
            CopyFields(original, copy, map);
            if (copy is ScriptableObject) ((ScriptableObject)copy).Register();
            return copy;
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CreateShell(source, null, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            // A copy is deserialized: a picture hears that it was loaded, as the engine tells it.
            foreach (KeyValuePair<Component, Component> p in pairs) if (p.Value is UI.Image) ((UI.Image)p.Value).OnAfterDeserialize();
            return root;
        }

        private static GameObject CreateShell(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = GameObject.CreateDetached(source.name, source.transform is RectTransform);
            go.tag = source.tag;
            go.layer = source.layer;
            go.SetActiveSilently(source.activeSelf);
            map[source] = go;
            Transform st = source.transform, gt = go.transform;
            map[st] = gt;
            gt.CopyLocalFrom(st);
            if (parent != null) gt.AttachSilently(parent);
            foreach (Component c in source.ComponentList)
            {
                if (c is Transform || (object)c == null || c.destroyed) continue;
                Component nc = (Component)NewInstance(c.GetType());
                go.AttachComponent(nc);
                if (c is Behaviour) ((Behaviour)nc).SetEnabledSilently(((Behaviour)c).enabled);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            for (int i = 0; i < st.childCount; i++) CreateShell(st.GetChild(i).gameObject, gt, map, pairs);
            return go;
        }

        internal static void Activate(GameObject root)
        {
            root.transform.ParentChanged();
            if (root.activeInHierarchy) root.RunActivation();
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (fieldCache.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly && (t == typeof(Transform))) break;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (IsDelegateHolder(f.FieldType)) continue;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true) || t.Assembly == typeof(Object).Assembly;
                    if (!serialized) continue;
                    list.Add(f);
                }
            }
            result = list.ToArray();
            fieldCache[type] = result;
            return result;
        }

        private static bool IsDelegateHolder(Type type)
        {
            if (typeof(Delegate).IsAssignableFrom(type)) return true;
            if (type.IsArray) return typeof(Delegate).IsAssignableFrom(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return typeof(Delegate).IsAssignableFrom(type.GetGenericArguments()[0]);
            return false;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            CopyFields(from, to, map, 0);
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, Remap(f.GetValue(from), map, depth));
        }

        private static bool IsPlainSerializable(Type type)
        {
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type != typeof(string) && !typeof(Object).IsAssignableFrom(type)
                && type.Assembly != typeof(object).Assembly && !type.IsArray;
        }

        private static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Object uo = value as Object;
            if (uo != null)
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : value;
            }
            Array arr = value as Array;
            if (arr != null && arr.Rank == 1)
            {
                Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map, depth), i);
                return copy;
            }
            Type vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)value;
                IList copy = (IList)Activator.CreateInstance(vt, src.Count);
                foreach (object item in src) copy.Add(Remap(item, map, depth));
                return copy;
            }
            // Nested [Serializable] class values are copied only while depth is below 7. Deeper
            // ones are returned as they are, so original and copy share them. Unity's own
            // serializer allows nesting down to a depth limit of 10.
            if (depth < 7 && IsPlainSerializable(vt))
            {
                object copy = NewInstance(vt);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            // A field whose value is any other reference type is handed back as the same instance,
            // so original and copy share it. Examples are a public Dictionary or an instance of a
            // class without [Serializable]. Unity does not serialize such fields, so its copy
            // keeps whatever the new instance's own initializers set.
            return value;
        }
    }
}
