/*
 * Runs queued equipment renderers during late update, one after another in queue order, and pauses
 * when a renderer does not complete. Begin registers the service with the late-update queue; End
 * unregisters it and drops pending work.
 */
namespace Game.Utils
{
	using Game.Common;
    using Game.Core;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

	public class ItemRenderService: Service, ILateUpdatable
	{
		private const float UpdateInterval 	= 300;
		
		private Queue<EquipmentRendererBase> _tasks = new Queue<EquipmentRendererBase>();
		private float _nextRender;
		private ILateUpdatable _next;
		private ILateUpdatable _prev;

		#region ILateUpdatable implementation
		
		public ILateUpdatable next
		{
			get
			{
				return _next;
			}
			set
			{
				_next = value;
			}
		}
		
		public ILateUpdatable prev
		{
			get
			{
				return _prev;
			}
			set
			{
				_prev = value;
			}
		}

		public override void Begin()
		{
			UpdateQueue.AddToLateUpdateQueue(this);
		}
		
		public override void End()
		{
			UpdateQueue.RemoveFromLateUpdateQueue(this);
			_tasks.Clear();
		}

		public void DefferedRender(EquipmentRendererBase r)
		{
			r.Complete = false;
			_tasks.Enqueue(r);
		}

		public void Cancel(EquipmentRendererBase r)
		{
			// Rebuilds the queue without r, keeping the order of the rest and removing every
			// occurrence of r.
			_tasks = new Queue<EquipmentRendererBase>(_tasks.Where(x => x != r));
		}
		
		public void DoLateUpdate() 
		{
			if (_tasks.Count == 0)
				return;

			float currentMs = Time.realtimeSinceStartup * 1000;
			bool completed = true;
			// Example: a renderer that returns false at 1000 ms stops the loop, and no further
			// render runs until after 1300 ms; that renderer was already dequeued and is not
			// queued again here.
			while (_tasks.Count > 0 && currentMs > _nextRender && completed)
			{
				EquipmentRendererBase r = _tasks.Dequeue();
				if (r != null)
					completed = r.TryToGetCacheOrRender();
			}

			if (!completed)
				_nextRender = currentMs + UpdateInterval;
		}
 
		#endregion // ILateUpdatable implementation
	}
}
