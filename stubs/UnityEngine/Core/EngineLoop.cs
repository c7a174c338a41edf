// Stand-in for the Unity engine (UnityEngine): the frame loop that the host and the tests drive.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // Owns the frame: advances Time, runs scene loads, Start, FixedUpdate, trigger messages, Update, Invoke timers,
    // coroutines, LateUpdate, end-of-frame coroutines and the end-of-frame destroys; and the app's pause and quit.
    public static class EngineLoop
    {
        public const float DefaultDeltaTime = 1f / 30f;

        internal enum Phase { FixedUpdate, Update, EndOfFrame }

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
            public bool Cancelled;
        }

        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<ScriptableObject> scriptableObjects = new List<ScriptableObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutineList = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> delayedDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<Action> frameStartActions = new List<Action>();
        private static readonly List<MethodInfo> afterSceneLoadMethods = new List<MethodInfo>();

        public static bool QuitRequested { get; private set; }

        public static bool HasQuit { get; private set; }

        // --- registration ---

        internal static void Register(GameObject go) { gameObjects.Add(go); go.Registered = true; }

        internal static void Unregister(GameObject go) { gameObjects.Remove(go); go.Registered = false; }

        internal static IEnumerable<GameObject> LiveGameObjects() { return gameObjects.Where(g => !g.destroyed).ToArray(); }

        internal static void Register(ScriptableObject so) { if (!scriptableObjects.Contains(so)) scriptableObjects.Add(so); }

        internal static void Unregister(ScriptableObject so) { scriptableObjects.Remove(so); }

        internal static IEnumerable<ScriptableObject> LiveScriptableObjects() { return scriptableObjects.Where(s => !s.destroyed).ToArray(); }

        internal static void Track(MonoBehaviour mb) { if (!behaviours.Contains(mb)) behaviours.Add(mb); }

        internal static void Untrack(MonoBehaviour mb)
        {
            behaviours.Remove(mb);
            startQueue.Remove(mb);
        }

        internal static void QueueStart(MonoBehaviour mb)
        {
            if (mb.startQueued) return;
            mb.startQueued = true;
            startQueue.Add(mb);
        }

        internal static void AddCoroutine(Coroutine c) { coroutineList.Add(c); }

        internal static void QueueDestroy(Object o) { destroyQueue.Add(o); }

        internal static void ScheduleDestroy(Object o, float delay) { delayedDestroys.Add(new KeyValuePair<Object, float>(o, Time.time + delay)); }

        internal static void AtFrameStart(Action action) { frameStartActions.Add(action); }

        internal static void RequestQuit() { QuitRequested = true; }

        // --- invoke ---

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + Math.Max(0f, delay), Repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (e.Owner == (object)owner && (method == null || e.Method == method)) e.Cancelled = true;
            invokes.RemoveAll(e => e.Cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (!e.Cancelled && e.Owner == (object)owner && (method == null || e.Method == method)) return true;
            return false;
        }

        // --- the frame ---

        public static void RunFrames(int frames) { RunFrames(frames, DefaultDeltaTime); }

        public static void RunFrames(int frames, float deltaTime)
        {
            for (int i = 0; i < frames && !HasQuit; i++) Step(deltaTime);
        }

        // Runs frames until the condition holds or the frames run out; true when it holds.
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !HasQuit; i++)
            {
                if (condition()) return true;
                Step(DefaultDeltaTime);
            }
            return condition();
        }

        public static void Step() { Step(DefaultDeltaTime); }

        public static void Step(float deltaTime)
        {
            if (HasQuit) return;
            // Time moves by exactly the deltaTime passed in, whatever real time has gone by. Unity
            // measures each frame's delta from the clock.
            Time.Advance(deltaTime);

            Action[] actions = frameStartActions.ToArray();
            frameStartActions.Clear();
            foreach (Action a in actions) RunSafe(a);

            RunStarts();

            // FixedUpdate, the trigger messages and WaitForFixedUpdate coroutines run exactly once
            // per Step, whatever deltaTime is. Unity runs them on a fixed timestep (0.02 s by
            // default), so they may run zero, one or several times in a frame.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) MessageCache.Call(mb, "FixedUpdate");
            RunSafe(Physics.SendTriggerMessages);
            RunCoroutines(Phase.FixedUpdate);

            RunStarts();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) MessageCache.Call(mb, "Update");

            RunInvokes();
            RunCoroutines(Phase.Update);

            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) MessageCache.Call(mb, "LateUpdate");

            RunCoroutines(Phase.EndOfFrame);
            // Queued destroys happen only here, after the WaitForEndOfFrame coroutines have run.
            // In Unity, destroyed objects are gone after the Update loop and before rendering, and
            // so before end-of-frame coroutines resume.
            RunDestroys();

            if (QuitRequested) DoQuit();
        }

        private static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                MonoBehaviour[] pending = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour mb in pending)
                {
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started) continue;
                    if (!mb.isActiveAndEnabled) continue;
                    mb.RunStart();
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.Cancelled) continue;
                if (e.Owner.destroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (Time.time < e.Time) continue;
                if (e.Repeat >= 0f) e.Time += Math.Max(e.Repeat, 1e-5f);
                else e.Cancelled = true;
                if (e.Owner.gameObjectRef == null || !e.Owner.gameObjectRef.activeInHierarchy && e.Repeat >= 0f) continue;
                MethodInfo m = MessageCache.Find(e.Owner.GetType(), e.Method, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                    continue;
                }
                MessageCache.Call(e.Owner, e.Method);
            }
            invokes.RemoveAll(e => e.Cancelled);
        }

        private static void RunCoroutines(Phase phase)
        {
            foreach (Coroutine c in coroutineList.ToArray())
            {
                if (c.Done) continue;
                if (c.Owner.destroyed)
                {
                    c.Stop();
                    continue;
                }
                if (c.Ready(phase)) c.Advance();
            }
            coroutineList.RemoveAll(c => c.Done);
        }

        private static void RunDestroys()
        {
            for (int i = delayedDestroys.Count - 1; i >= 0; i--)
            {
                if (delayedDestroys[i].Value > Time.time) continue;
                Object o = delayedDestroys[i].Key;
                delayedDestroys.RemoveAt(i);
                Object.Destroy(o);
            }
            while (destroyQueue.Count > 0)
            {
                Object[] pending = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in pending)
                {
                    if (o.destroyed) continue;
                    try
                    {
                        o.DestroyNow();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        private static void RunSafe(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // --- application events ---

        public static void Quit()
        {
            QuitRequested = true;
            DoQuit();
        }

        // The app sent to the background (paused) or back (resumed), as the device does: every live
        // behaviour hears OnApplicationPause.
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.gameObjectRef != null && mb.gameObjectRef.activeInHierarchy) MessageCache.Call(mb, "OnApplicationPause", paused);
        }

        private static void DoQuit()
        {
            if (HasQuit) return;
            if (!Application.RaiseWantsToQuit())
            {
                QuitRequested = false;
                return;
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.gameObjectRef != null && mb.gameObjectRef.activeInHierarchy) MessageCache.Call(mb, "OnApplicationQuit");
            Application.RaiseQuitting();
            HasQuit = true;
            // As the engine ends: every object is destroyed (OnDisable, OnDestroy), the scenes' before
            // those kept over loads, then the preferences are saved.
            foreach (GameObject go in LiveGameObjects().OrderBy(g => g.SceneHandle == SceneManagement.SceneManager.DontDestroyOnLoadHandle))
                if (go.transform.parent == null) RunSafe(() => Object.DestroyImmediate(go));
            PlayerPrefs.Save();
        }

        // --- start-up ---

        // Runs the [RuntimeInitializeOnLoadMethod] methods of an assembly that run before the first scene;
        // the AfterSceneLoad ones (the default) run once the next scene has loaded.
        public static void RunRuntimeInitializeMethods(Assembly assembly)
        {
            List<KeyValuePair<RuntimeInitializeLoadType, MethodInfo>> found = new List<KeyValuePair<RuntimeInitializeLoadType, MethodInfo>>();
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (Type t in types)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    RuntimeInitializeOnLoadMethodAttribute a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a == null || m.GetParameters().Length != 0 || m.ContainsGenericParameters) continue;
                    found.Add(new KeyValuePair<RuntimeInitializeLoadType, MethodInfo>(a.loadType, m));
                }
            }
            foreach (KeyValuePair<RuntimeInitializeLoadType, MethodInfo> p in found.OrderBy(p => LoadOrder(p.Key)))
            {
                if (p.Key == RuntimeInitializeLoadType.AfterSceneLoad)
                {
                    afterSceneLoadMethods.Add(p.Value);
                    continue;
                }
                InvokeStatic(p.Value);
            }
        }

        private static int LoadOrder(RuntimeInitializeLoadType type)
        {
            switch (type)
            {
                case RuntimeInitializeLoadType.SubsystemRegistration: return 0;
                case RuntimeInitializeLoadType.AfterAssembliesLoaded: return 1;
                case RuntimeInitializeLoadType.BeforeSplashScreen: return 2;
                case RuntimeInitializeLoadType.BeforeSceneLoad: return 3;
                default: return 4;
            }
        }

        internal static void RunAfterSceneLoadMethods()
        {
            MethodInfo[] pending = afterSceneLoadMethods.ToArray();
            afterSceneLoadMethods.Clear();
            foreach (MethodInfo m in pending) InvokeStatic(m);
        }

        private static void InvokeStatic(MethodInfo m)
        {
            Debug.Log("[RuntimeInitializeOnLoadMethod] " + m.DeclaringType.FullName + "." + m.Name);
            try
            {
                m.Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // Destroys every object and clears the loop, for a fresh start (tests).
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null) Object.DestroyImmediate(go);
            gameObjects.Clear();
            scriptableObjects.Clear();
            behaviours.Clear();
            startQueue.Clear();
            coroutineList.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            delayedDestroys.Clear();
            frameStartActions.Clear();
            afterSceneLoadMethods.Clear();
            Physics.ClearTriggerPairs();
            QuitRequested = false;
            HasQuit = false;
            Time.ResetClock();
            SceneManagement.SceneManager.ResetScenes();
        }
    }
}
