/*
 * Stands in for a scene load request while letting the request behind it be swapped. The
 * overridden state, progress, priority, processing and cancellation members all forward to
 * InnerRequest. Event handlers go both into a private delegate and onto the inner request, so
 * SetInnerRequest knows which handlers to move from the old request to the new one.
 */
using ZENRIVAN.ResourceSystem.Infrastructure;
using System;
namespace ZENRIVAN.ResourceSystem.ResourceProviders.AssetsProvider
{
	public class LoadSceneRequestWrapper : LoadSceneRequest
	{
		/// <summary>
		/// These delegates record the handlers subscribed through the wrapper. They are never
		/// invoked here; they are only used to move subscriptions.
		/// </summary>
		private Action completed;
		private Action canceled;
		private Action<RequestPriority> priorityChanged;
		public LoadSceneRequest InnerRequest
		{
			get;
			private set;
		}
		public override event Action Completed
		{
			add
			{
				// The handler is recorded and also attached to the current inner request, so it
				// fires when that request raises the event.
				this.completed += value;
				this.InnerRequest.Completed += value;
			}
			remove
			{
				this.completed -= value;
				this.InnerRequest.Completed -= value;
			}
		}
		public override event Action Canceled
		{
			add
			{
				this.canceled += value;
				this.InnerRequest.Canceled += value;
			}
			remove
			{
				this.canceled -= value;
				this.InnerRequest.Canceled -= value;
			}
		}
		public override event Action<RequestPriority> PriorityChanged
		{
			add
			{
				this.priorityChanged += value;
				this.InnerRequest.PriorityChanged += value;
			}
			remove
			{
				this.priorityChanged -= value;
				this.InnerRequest.PriorityChanged -= value;
			}
		}
		public override OnProgress OnProgress
		{
			get
			{
				return this.InnerRequest.OnProgress;
			}
			set
			{
				this.InnerRequest.OnProgress = value;
			}
		}
		public override Exception Error
		{
			get
			{
				return this.InnerRequest.Error;
			}
		}
		public override RequestPriority Priority
		{
			get
			{
				return this.InnerRequest.Priority;
			}
			set
			{
				this.InnerRequest.Priority = value;
			}
		}
		public override bool IsCanceled
		{
			get
			{
				return this.InnerRequest.IsCanceled;
			}
		}
		public override bool IsInProgress
		{
			get
			{
				return this.InnerRequest.IsInProgress;
			}
			// The setter is empty: state comes only from InnerRequest, so base-class writes
			// through this property have no effect.
			protected set
			{
			}
		}
		public override bool IsFinished
		{
			get
			{
				return this.InnerRequest.IsFinished;
			}
			protected set
			{
			}
		}
		public override bool Success
		{
			get
			{
				return this.InnerRequest.Success;
			}
		}
		public override bool HasErrors
		{
			get
			{
				return this.InnerRequest.HasErrors;
			}
		}
		/// <summary>
		/// The base is built from the inner request's values at construction. Members not
		/// overridden here keep those values, while the overrides always read the current
		/// InnerRequest.
		/// </summary>
		public LoadSceneRequestWrapper(LoadSceneRequest loadSceneRequest) : base(loadSceneRequest.SceneKey, loadSceneRequest.Referrer, loadSceneRequest.LoadSceneMode, loadSceneRequest.Response, loadSceneRequest.OnProgress, loadSceneRequest.Priority, loadSceneRequest.LoadMode)
		{
			this.InnerRequest = loadSceneRequest;
		}
		public override void ProcessRequest()
		{
			this.InnerRequest.ProcessRequest();
		}
		public override void Cancel()
		{
			this.InnerRequest.Cancel();
		}
		/// <summary>
		/// Event handlers subscribed through this wrapper are moved to the new inner request.
		/// </summary>
		public void SetInnerRequest(LoadSceneRequest loadSceneRequest)
		{
			LoadSceneRequest previous = this.InnerRequest;
			if (this.completed != null)
			{
				// Each recorded handler is detached from the previous request and attached to the
				// new one, so it fires for the new request only. The private delegates themselves
				// stay unchanged.
				foreach (Delegate handler in this.completed.GetInvocationList())
				{
					previous.Completed -= (Action)handler;
					loadSceneRequest.Completed += (Action)handler;
				}
			}
			if (this.canceled != null)
			{
				foreach (Delegate handler in this.canceled.GetInvocationList())
				{
					previous.Canceled -= (Action)handler;
					loadSceneRequest.Canceled += (Action)handler;
				}
			}
			if (this.priorityChanged != null)
			{
				foreach (Delegate handler in this.priorityChanged.GetInvocationList())
				{
					previous.PriorityChanged -= (Action<RequestPriority>)handler;
					loadSceneRequest.PriorityChanged += (Action<RequestPriority>)handler;
				}
			}
			// InnerRequest is replaced last. The previous request is not cancelled; apart from
			// losing these handlers it is left as it was.
			this.InnerRequest = loadSceneRequest;
		}
	}
}
