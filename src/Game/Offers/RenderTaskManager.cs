/*
 * Runs render jobs one at a time. Render queues a task and starts it if nothing is running. Each
 * renderer is given OnTaskFinished, which hands the texture to the task's callback and starts the
 * next task. Cancelling releases the task's holder: cancelled tasks are skipped when dequeued, and
 * a texture produced for a cancelled task is destroyed instead of delivered. End cancels the
 * running task and drops the queue.
 */
using System;
using System.Collections.Generic;
using Game.Core;
using Scripts.Utils;
using UnityEngine;

namespace Game.Offers
{
    public class RenderTaskManager : Service
    {
        public class RenderTask
        {
            public IRenderer Renderer;
            public Action<Texture> Callback;
            public Holder TaskHolder;

            public void Cancel()
            {
                // Releasing the holder is what marks the task cancelled; IsCanceled reads that
                // back.
                TaskHolder.SafeRelease();
            }

            public bool IsCanceled
            {
                get { return !TaskHolder.SafeCheck();  }
            }
        }

        private RenderTask _currentTask;
        private readonly Queue<RenderTask> _tasks = new Queue<RenderTask>();

        public RenderTaskManager()
        { }

        public RenderTask Render(IRenderer renderer, Action<Texture> callback)
        {
            var task = new RenderTask
            {
                Renderer = renderer,
                Callback = callback,
                TaskHolder = new SimpleHolder()
            };

            _tasks.Enqueue(task);

            // Starts only when idle; otherwise OnTaskFinished reaches this task later.
            if (_currentTask == null)
            {
                StartNextTask();
            }

            return task;
        }

        public override void Begin()
        {}

        public override void End()
        {
            if (_currentTask != null)
            {
                _currentTask.Cancel();
            }
            _currentTask = null;
            _tasks.Clear();
        }

        private void StartNextTask()
        {
            _currentTask = GetNextTask();

            if (_currentTask != null)
            {
                // The renderer reports back through OnTaskFinished, which chains the next task.
                _currentTask.Renderer.Render(OnTaskFinished);
            }
        }

        private RenderTask GetNextTask()
        {
            // Drops cancelled tasks; an empty queue gives null and leaves the manager idle.
            while (_tasks.Count != 0)
            {
                RenderTask task = _tasks.Dequeue();
                if (!task.IsCanceled)
                {
                    return task;
                }
            }
            
            return null;
        }

        private void OnTaskFinished(Texture renderTexture)
        {
            // After End, _currentTask is null, so a result that arrives late lands in the else
            // branch and its texture is destroyed.
            if (_currentTask != null && !_currentTask.IsCanceled)
            {
                _currentTask.Callback.SafeInvoke(renderTexture);
            }
            else
            {
                Debug.LogWarning("[RenderTaskManager] task canceled. Texture will be destroyed");
                UnityEngine.Object.DestroyImmediate(renderTexture);
            }

            _currentTask = null;
            StartNextTask();
        }
    }
}
