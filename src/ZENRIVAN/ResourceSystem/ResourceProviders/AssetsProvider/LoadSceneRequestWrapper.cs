using ZENRIVAN.ResourceSystem.Infrastructure;
using System;
namespace ZENRIVAN.ResourceSystem.ResourceProviders.AssetsProvider
{
	/// <summary>
	/// Forwards every event, state property and action to InnerRequest, so handlers and state
	/// follow whichever request is currently set, not this object.
	/// </summary>
	public class LoadSceneRequestWrapper : LoadSceneRequest
	{
		public LoadSceneRequest InnerRequest
		{
			get;
			private set;
		}
		public override event Action Completed
		{
			add
			{
				this.InnerRequest.Completed += value;
			}
			remove
			{
				this.InnerRequest.Completed -= value;
			}
		}
		public override event Action Canceled
		{
			add
			{
				this.InnerRequest.Canceled += value;
			}
			remove
			{
				this.InnerRequest.Canceled -= value;
			}
		}
		public override event Action<RequestPriority> PriorityChanged
		{
			add
			{
				this.InnerRequest.PriorityChanged += value;
			}
			remove
			{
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
			// Empty setters: state is read from the inner request, so base-class writes to these
			// flags are discarded.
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
		/// The base is built from the inner request's values only to satisfy its constructor; all
		/// later reads come from InnerRequest.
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
		/// Handlers added earlier stay on the old inner request; they are not moved to the new one.
		/// </summary>
		public void SetInnerRequest(LoadSceneRequest loadSceneRequest)
		{
			this.InnerRequest = loadSceneRequest;
		}
	}
}
