/*
 * Runs queued actions on one dedicated thread that is attached to the Java VM while it works, so
 * native calls from any caller go through that thread. Dispatch enqueues under one monitor and
 * pulses it. The worker started by Initialize drains the queue, then waits for the next pulse.
 * Actions queued before Initialize stay queued and run on the worker's first pass.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace ZENRIVAN.NativeServices
{
    public static class JniDispatcher
    {
        private static readonly Queue<Action> JniActionQueue = new Queue<Action>();

        private static readonly object JniDispatchMutex = new object();

        private static Thread _jniThread;

        /// <summary>
        /// Null actions are dropped. The pulse only matters when the worker sits in Monitor.Wait;
        /// if it is busy, it sees the new item when it re-checks the queue under the lock.
        /// </summary>
        public static void Dispatch(Action action)
        {
            if (action == null)
            {
                return;
            }

            lock (JniDispatchMutex)
            {
                JniActionQueue.Enqueue(action);

                Monitor.Pulse(JniDispatchMutex);
            }
        }

        /// <summary>
        /// Both the producer and the callback run on the JNI thread, not on the caller's thread.
        /// </summary>
        public static void Dispatch<T>(Func<T> action, Action<T> callback)
        {
            Dispatch(() => { callback(action()); });
        }

        internal static void Initialize()
        {
            if (_jniThread != null)
            {
                return;
            }

            _jniThread = new Thread(() =>
            {
                while (Thread.CurrentThread.IsAlive)
                {
                    lock (JniDispatchMutex)
                    {
                        try
                        {
                            // The whole batch runs inside one attach/detach pair; actions enqueued
                            // while it runs are drained in the same pass because the queue is
                            // checked again under the lock after each action.
                            if (JniActionQueue.Count > 0)
                            {
                                AndroidJNI.AttachCurrentThread();
                                while (JniActionQueue.Count > 0)
                                {
                                    var next = JniActionQueue.Dequeue();
                                    // Releasing the lock while the action runs lets other threads
                                    // enqueue. The finally re-enters the lock even if the action
                                    // throws, and the outer catch then logs the exception.
                                    Monitor.Exit(JniDispatchMutex);
                                    try
                                    {
                                        next?.Invoke();
                                    }
                                    finally
                                    {
                                        Monitor.Enter(JniDispatchMutex);
                                    }
                                }

                                AndroidJNI.DetachCurrentThread();
                            }

                            Monitor.Wait(JniDispatchMutex);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
            }) {Name = "Native Services JNI"};
            _jniThread.Start();
        }
    }
}
