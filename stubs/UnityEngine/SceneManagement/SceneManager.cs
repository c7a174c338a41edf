// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes built by builders the host registers (no scene files).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly int handleValue;

        internal Scene(int handle) { handleValue = handle; }

        public int handle { get { return handleValue; } }

        public string name { get { SceneManager.SceneInfo i = SceneManager.Info(handleValue); return i == null ? null : i.Name; } }

        /// <summary>
        /// This stub builds the path from the name under Assets/Scenes, since no scene files exist.
        /// Unity gives the scene asset's real project path.
        /// </summary>
        public string path { get { string n = name; return n == null ? "" : "Assets/Scenes/" + n + ".unity"; } }

        public int buildIndex { get { SceneManager.SceneInfo i = SceneManager.Info(handleValue); return i == null ? -1 : i.BuildIndex; } }

        public bool isLoaded { get { SceneManager.SceneInfo i = SceneManager.Info(handleValue); return i != null && i.Loaded; } }

        public bool IsValid() { return SceneManager.Info(handleValue) != null; }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            GetRootGameObjects(roots);
            return roots.ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            foreach (GameObject go in EngineLoop.LiveGameObjects())
                if (go.transform.parent == null && go.SceneHandle == handleValue) rootGameObjects.Add(go);
        }

        public static bool operator ==(Scene lhs, Scene rhs) { return lhs.handleValue == rhs.handleValue; }
        public static bool operator !=(Scene lhs, Scene rhs) { return lhs.handleValue != rhs.handleValue; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).handleValue == handleValue; }
        public bool Equals(Scene other) { return other.handleValue == handleValue; }
        public override int GetHashCode() { return handleValue; }
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            public int Handle;
            public string Name;
            public int BuildIndex;
            public bool Loaded;
        }

        private static readonly List<string> buildOrder = new List<string>();
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<SceneInfo> loaded = new List<SceneInfo>();
        private static int nextHandle = 2;
        private static SceneInfo active;
        private static SceneInfo dontDestroy;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() { ResetScenes(); }

        internal static void ResetScenes()
        {
            loaded.Clear();
            dontDestroy = new SceneInfo { Handle = 1, Name = "DontDestroyOnLoad", BuildIndex = -1, Loaded = true };
            active = new SceneInfo { Handle = nextHandle++, Name = "Untitled", BuildIndex = -1, Loaded = true };
            loaded.Add(active);
        }

        internal static int ActiveHandle { get { return active.Handle; } }

        internal static int DontDestroyOnLoadHandle { get { return dontDestroy.Handle; } }

        internal static SceneInfo Info(int handle)
        {
            if (handle == dontDestroy.Handle) return dontDestroy;
            foreach (SceneInfo i in loaded) if (i.Handle == handle) return i;
            return null;
        }

        // The host registers what each scene holds; the order of registration is the build order.
        public static void RegisterBuilder(string sceneName, Action build)
        {
            if (!builders.ContainsKey(sceneName)) buildOrder.Add(sceneName);
            builders[sceneName] = build;
        }

        public static bool HasBuilder(string sceneName) { return sceneName != null && builders.ContainsKey(sceneName); }

        public static Scene GetActiveScene() { return new Scene(active.Handle); }

        public static bool SetActiveScene(Scene scene)
        {
            SceneInfo i = Info(scene.handle);
            if (i == null || i == dontDestroy) return false;
            Scene previous = GetActiveScene();
            active = i;
            UnityAction<Scene, Scene> h = activeSceneChanged;
            if (h != null) h(previous, scene);
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            // This stub matches names only, ignoring case. Unity's GetSceneByName also accepts a
            // scene path as shown in the build settings.
            foreach (SceneInfo i in loaded) if (string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase)) return new Scene(i.Handle);
            return new Scene(0);
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (SceneInfo i in loaded) if (i.BuildIndex == buildIndex) return new Scene(i.Handle);
            return new Scene(0);
        }

        private static string NameOf(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= buildOrder.Count) throw new ArgumentException("Scene with build index " + buildIndex + " is not in the build.");
            return buildOrder[buildIndex];
        }

        // The load takes place at the start of the next frame, as the engine's does.
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!HasBuilder(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            EngineLoop.AtFrameStart(() => LoadNow(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!HasBuilder(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            Action attempt = null;
            attempt = () =>
            {
                if (!op.allowSceneActivation)
                {
                    op.SetProgress(0.9f);
                    EngineLoop.AtFrameStart(attempt);
                    return;
                }
                LoadNow(sceneName, mode);
                op.Complete();
            };
            EngineLoop.AtFrameStart(attempt);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }

        /// <summary>
        /// This stub unloads a scene even when it is the only one loaded. It also returns an
        /// operation that completes for a scene it cannot find. Unity refuses to unload the last
        /// loaded scene and gives null for a scene it can't unload.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            AsyncOperation op = new AsyncOperation();
            EngineLoop.AtFrameStart(() =>
            {
                Unload(Info(scene.handle));
                op.Complete();
            });
            return op;
        }

        private static bool Unload(SceneInfo info)
        {
            if (info == null || info == dontDestroy || !loaded.Contains(info)) return false;
            foreach (GameObject go in EngineLoop.LiveGameObjects())
                if (go.transform.parent == null && go.SceneHandle == info.Handle) Object.DestroyImmediate(go);
            info.Loaded = false;
            loaded.Remove(info);
            UnityAction<Scene> h = sceneUnloaded;
            if (h != null) h(new Scene(info.Handle));
            if (active == info && loaded.Count > 0) SetActiveScene(new Scene(loaded[0].Handle));
            return true;
        }

        private static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            Debug.Log("Loading scene " + sceneName + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
            SceneInfo info = new SceneInfo { Handle = nextHandle++, Name = builders.ContainsKey(sceneName) ? buildOrder.Find(n => string.Equals(n, sceneName, StringComparison.OrdinalIgnoreCase)) : sceneName, Loaded = true };
            info.BuildIndex = buildOrder.IndexOf(info.Name);
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneInfo old in loaded.ToArray()) Unload(old);
                loaded.Clear();
            }
            loaded.Add(info);
            SceneInfo previousActive = active;
            if (mode == LoadSceneMode.Single) active = info;
            SceneInfo builderScene = active;
            active = info;
            try
            {
                // The registered builder takes the place of Unity's scene file. An exception from
                // it is only logged, so the scene still counts as loaded and sceneLoaded still
                // fires.
                builders[info.Name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            if (mode == LoadSceneMode.Additive) active = builderScene == info ? previousActive : builderScene;
            if (mode == LoadSceneMode.Single)
            {
                Time.MarkLevelLoad();
                UnityAction<Scene, Scene> changed = activeSceneChanged;
                if (changed != null) changed(new Scene(previousActive.Handle), new Scene(info.Handle));
            }
            UnityAction<Scene, LoadSceneMode> h = sceneLoaded;
            if (h != null) h(new Scene(info.Handle), mode);
            EngineLoop.RunAfterSceneLoadMethods();
        }
    }
}
