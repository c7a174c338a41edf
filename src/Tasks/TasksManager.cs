/*
 * Runs BaseTask instances once per late update while the service is in the update queue. Add
 * begins a task at once and keeps it. Each DoLateUpdate updates every task and collects the ones
 * that ended; it then calls End on those and removes them, so End runs after all updates of that
 * pass. Ending the service breaks and ends every remaining task and clears the list.
 */
using System;
using System.Collections.Generic;
using Game.Core;
using Game.Common;

namespace Tasks
{
	public class TasksManager: Service, ILateUpdatable
	{
	    private readonly List<BaseTask> _tasks = new List<BaseTask>();
		private readonly List<BaseTask> _endTasks = new List<BaseTask>();

		public TasksManager()
        {
            
		}

		public override void Begin()
		{
			UpdateQueue.AddToLateUpdateQueue(this);
		}

		public override void End()
		{
		    UpdateQueue.RemoveFromLateUpdateQueue(this);

            // An exception from one task is swallowed so the remaining tasks are still broken and
            // ended.
            foreach (var t in _tasks)
	        {
                try
                {
                    t.Break();
                    t.End();
                }
                catch (Exception)
                {
                }
	        }

	        _tasks.Clear();
		}

	    public void Add(BaseTask task)
	    {
            task.Begin();
	        _tasks.Add(task);
	    }

	    public void DoLateUpdate()
	    {
			_endTasks.Clear();

		    // The count is taken up front, so a task added during this pass is first updated on
		    // the next one.
		    var count = _tasks.Count;

		    for (var i = 0; i < count; i++)
		    {
			    var task = _tasks[i];

			    try
			    {
				    // An exception from Update is swallowed, and finally still checks whether that
				    // task has ended.
				    task.Update();
			    }
			    catch (Exception)
			    {
			    }
			    finally
			    {
				    if (task.IsEnd())
				    {
					    _endTasks.Add(task);
				    }
			    }
		    }

		    var endedTasksCount = _endTasks.Count;

		    for (var i = 0; i < endedTasksCount; i++)
		    {
			    var task = _endTasks[i];

			    try
			    {
					task.End();
			    }
			    catch (Exception)
			    {
			    }
			    finally
			    {
                    // Removal sits in finally, so a task whose End throws is still dropped.
                    _tasks.Remove(task);
                }
		    }
	    }

	    public ILateUpdatable next { get; set; }

	    public ILateUpdatable prev { get; set; }
    }
}
