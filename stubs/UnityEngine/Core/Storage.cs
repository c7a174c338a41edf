// Stand-in for the Unity engine (UnityEngine): PlayerPrefs (kept in a file under Application.persistentDataPath),
// Resources (no packed assets: loads of absent assets give null) and ScriptableObject.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public sealed class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public static class PlayerPrefs
    {
        private sealed class Entry
        {
            public string Kind;
            public string Value;
        }

        private static Dictionary<string, Entry> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Reload()
        {
            values = null;
            loadedFrom = null;
        }

        private static Dictionary<string, Entry> Values
        {
            get
            {
                string path = FilePath;
                if (values != null && loadedFrom == path) return values;
                loadedFrom = path;
                values = new Dictionary<string, Entry>();
                if (File.Exists(path))
                {
                    try
                    {
                        values = JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(path)) ?? new Dictionary<string, Entry>();
                    }
                    catch (JsonException)
                    {
                        values = new Dictionary<string, Entry>();
                    }
                }
                return values;
            }
        }

        private static void Set(string key, string kind, string value)
        {
            Values[key] = new Entry { Kind = kind, Value = value };
        }

        private static Entry Get(string key, string kind)
        {
            Entry e;
            if (key != null && Values.TryGetValue(key, out e) && e.Kind == kind) return e;
            return null;
        }

        public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            Entry e = Get(key, "int");
            return e == null ? defaultValue : int.Parse(e.Value, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            Entry e = Get(key, "float");
            return e == null ? defaultValue : float.Parse(e.Value, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            Entry e = Get(key, "string");
            return e == null ? defaultValue : e.Value;
        }

        public static bool HasKey(string key) { return key != null && Values.ContainsKey(key); }

        public static void DeleteKey(string key) { if (key != null) Values.Remove(key); }

        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public static class Resources
    {
        // Assets the host or a test registers under a Resources path (there is no packed game data).
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Register is not part of Unity's Resources. It is the only way an asset becomes loadable
        /// in this stub. A later call with the same path replaces the earlier asset; paths are
        /// compared ignoring case, with backslashes turned to slashes and outer slashes trimmed.
        /// </summary>
        public static void Register(string path, Object asset) { assets[Normalize(path)] = asset; }

        private static string Normalize(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o;
            if (assets.TryGetValue(Normalize(path), out o) && o && systemTypeInstance.IsInstanceOfType(o)) return o;
            if (o is GameObject && typeof(Component).IsAssignableFrom(systemTypeInstance)) return ((GameObject)o).GetComponent(systemTypeInstance);
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static T[] LoadAll<T>(string path) where T : Object { return Object.ToArray<T>(LoadAllList(path, typeof(T))); }

        public static Object[] LoadAll(string path, Type systemTypeInstance) { return LoadAllList(path, systemTypeInstance).ToArray(); }

        private static List<Object> LoadAllList(string path, Type type)
        {
            string prefix = Normalize(path);
            List<Object> list = new List<Object>();
            foreach (KeyValuePair<string, Object> p in assets)
                if ((prefix.Length == 0 || p.Key.Equals(prefix, StringComparison.OrdinalIgnoreCase) || p.Key.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase))
                    && p.Value && type.IsInstanceOfType(p.Value)) list.Add(p.Value);
            return list;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        /// <summary>
        /// The asset is looked up at once, and only the completion waits for the next frame start,
        /// whereas Unity reads the asset in the background. Result is therefore already set when
        /// the request is returned.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request.Result = Load(path, type);
            EngineLoop.AtFrameStart(request.Complete);
            return request;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.ToArray<T>(Object.EnumerateObjects(typeof(T), true)); }

        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.ToArray<Object>(Object.EnumerateObjects(type, true)); }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which unloads the asset from memory so that it
        /// is read again on its next use. Here the registered asset stays loadable as it was.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>
        /// Frees no assets, unlike Unity. The returned operation only completes at the next frame
        /// start.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            EngineLoop.AtFrameStart(op.Complete);
            return op;
        }

    }

    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
        }

        internal void Register() { EngineLoop.Register(this); }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(className, false);
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            }
            return null;
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)ObjectCloner.NewInstance(type);
            so.Register();
            MessageCacheForAssets.Call(so, "Awake");
            MessageCacheForAssets.Call(so, "OnEnable");
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        /// <summary>
        /// Marks nothing in this stub. In the Unity editor this flags the object as changed so that
        /// it gets saved.
        /// </summary>
        public void SetDirty() { }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            MessageCacheForAssets.Call(this, "OnDisable");
            MessageCacheForAssets.Call(this, "OnDestroy");
            destroyed = true;
            EngineLoop.Unregister(this);
        }
    }

    internal static class MessageCacheForAssets
    {
        private static readonly Dictionary<string, System.Reflection.MethodInfo> cache = new Dictionary<string, System.Reflection.MethodInfo>();

        internal static void Call(ScriptableObject target, string name)
        {
            Type type = target.GetType();
            string key = type.AssemblyQualifiedName + "/" + name;
            System.Reflection.MethodInfo m;
            if (!cache.TryGetValue(key, out m))
            {
                for (Type t = type; t != null && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    m = t.GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m != null) break;
                }
                cache[key] = m;
            }
            if (m == null) return;
            try
            {
                m.Invoke(target, null);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }
}
