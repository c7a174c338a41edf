// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (message methods, coroutines, Invoke) and the message lookup.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal bool startQueued;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void print(object message) { Debug.Log(message); }

        internal override void CallAwake()
        {
            EngineLoop.Track(this);
            MessageCache.Call(this, "Awake");
        }

        internal override void OnBehaviourEnabled()
        {
            MessageCache.Call(this, "OnEnable");
            if (!started) EngineLoop.QueueStart(this);
        }

        internal override void OnBehaviourDisabled()
        {
            MessageCache.Call(this, "OnDisable");
        }

        internal override void OnHierarchyDeactivated()
        {
            StopAllCoroutines();
        }

        internal override void OnComponentDestroyed()
        {
            StopAllCoroutines();
            EngineLoop.CancelInvokes(this, null);
            if (awakened) MessageCache.Call(this, "OnDestroy");
            EngineLoop.Untrack(this);
        }

        internal void RunStart()
        {
            started = true;
            object result = MessageCache.CallWithResult(this, "Start");
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !destroyed) StartCoroutine(routine);
        }

        // --- coroutines ---

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return StartCoroutineInternal(routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = MessageCache.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null && value == null) m = MessageCache.Find(GetType(), methodName, 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            IEnumerator routine = (IEnumerator)m.Invoke(this, args);
            return StartCoroutineInternal(routine, methodName);
        }

        [Obsolete("StartCoroutine_Auto has been deprecated. Use StartCoroutine instead")]
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

        private Coroutine StartCoroutineInternal(IEnumerator routine, string methodName)
        {
            if (destroyed || gameObjectRef == null || !gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            coroutines.Add(c);
            EngineLoop.AddCoroutine(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Root == routine) c.Stop();
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            if (coroutines.Contains(routine)) routine.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.MethodName == methodName) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) c.Stop();
        }

        // --- invoke ---

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }

        public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }

        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
    }

    // Finds the engine's message methods (Awake, Start, Update, ... private or public) by name, cached per type.
    internal static class MessageCache
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo Find(Type type, string name, int paramCount)
        {
            Dictionary<string, MethodInfo> perType;
            if (!cache.TryGetValue(type, out perType))
            {
                perType = new Dictionary<string, MethodInfo>();
                cache[type] = perType;
            }
            string key = name + "/" + paramCount;
            MethodInfo found;
            if (perType.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length != paramCount) continue;
                    found = m;
                    break;
                }
                if (found != null) break;
            }
            perType[key] = found;
            return found;
        }

        internal static bool Has(MonoBehaviour target, string name) { return Find(target.GetType(), name, 0) != null; }

        internal static void Call(MonoBehaviour target, string name) { CallWithResult(target, name); }

        internal static object CallWithResult(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m == null) return null;
            return Invoke(target, m, null);
        }

        internal static void Call(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name, 1);
            if (m == null) return;
            Invoke(target, m, new[] { arg });
        }

        internal static bool SendMessage(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = null;
            if (arg != null) m = Find(target.GetType(), name, 1);
            if (m == null) m = Find(target.GetType(), name, 0);
            if (m == null && arg == null)
            {
                m = Find(target.GetType(), name, 1);
                if (m != null && m.GetParameters()[0].ParameterType.IsValueType) m = null;
            }
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            object result = Invoke(target, m, args);
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !target.destroyed) target.StartCoroutine(routine);
            return true;
        }

        private static object Invoke(MonoBehaviour target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }
    }
}
