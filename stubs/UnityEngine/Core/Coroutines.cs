// Stand-in for the Unity engine (UnityEngine): Coroutine and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly string MethodName;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal float ResumeTime;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Root = routine;
            MethodName = methodName;
            stack.Push(routine);
        }

        internal void Stop()
        {
            if (Done) return;
            Done = true;
            stack.Clear();
            Owner.coroutines.Remove(this);
        }

        // Runs the routine until its next yield (nested enumerators run inside it).
        internal void Advance()
        {
            Waiting = null;
            while (!Done)
            {
                if (stack.Count == 0)
                {
                    Stop();
                    return;
                }
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, Owner);
                    Stop();
                    return;
                }
                if (Done) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                Waiting = y;
                WaitForSeconds wfs = y as WaitForSeconds;
                if (wfs != null) ResumeTime = Time.time + wfs.Seconds;
                return;
            }
        }

        // Whether the routine may go on in the given phase of the frame.
        internal bool Ready(EngineLoop.Phase phase)
        {
            object w = Waiting;
            if (w is WaitForEndOfFrame) return phase == EngineLoop.Phase.EndOfFrame;
            // Each Step of this loop has exactly one FixedUpdate phase, so WaitForFixedUpdate
            // resumes once per Step. Unity may run several fixed steps, or none, in one frame.
            if (w is WaitForFixedUpdate) return phase == EngineLoop.Phase.FixedUpdate;
            if (phase != EngineLoop.Phase.Update) return false;
            if (w is WaitForSeconds) return Time.time >= ResumeTime;
            Coroutine other = w as Coroutine;
            if (other != null) return other.Done;
            AsyncOperation op = w as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float waitUntilTime = -1f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntilTime < 0f) waitUntilTime = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < waitUntilTime;
                if (!wait) waitUntilTime = -1f;
                return wait;
            }
        }

        public override void Reset() { waitUntilTime = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool done;
        private float progressValue;
        private bool allowActivation = true;
        private Action<AsyncOperation> completedHandlers;

        public bool isDone { get { return done; } }

        public float progress { get { return done ? 1f : progressValue; } }

        public int priority { get; set; }

        public bool allowSceneActivation
        {
            get { return allowActivation; }
            set { allowActivation = value; }
        }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (done) value(this);
                else completedHandlers += value;
            }
            remove { completedHandlers -= value; }
        }

        internal void SetProgress(float value) { progressValue = value; }

        internal void Complete()
        {
            if (done) return;
            done = true;
            progressValue = 1f;
            Action<AsyncOperation> h = completedHandlers;
            completedHandlers = null;
            if (h != null) h(this);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object Result;

        public Object asset { get { return Result; } }
    }
}
