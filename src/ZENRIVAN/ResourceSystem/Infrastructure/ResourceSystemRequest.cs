using System;
using ZENRIVAN.ResourceSystem.Common;

namespace ZENRIVAN.ResourceSystem.Infrastructure
{
	/// <summary>
	/// A load queued in the resource system: started by ProcessRequest (in priority order), it ends
	/// once, finished with its result or error, or canceled.
	/// </summary>
	public abstract class ResourceSystemRequest
	{
		private OnProgress _onProgress;
		private RequestPriority _priority;
		private Exception _error;
		private bool _isCanceled;

		protected ResourceSystemRequest(OnProgress onProgress, RequestPriority priority, LoadMode loadMode)
		{
			_onProgress = onProgress;
			_priority = priority;
			LoadMode = loadMode;
		}

		public virtual event Action Completed;

		public virtual event Action Canceled;

		public virtual event Action<RequestPriority> PriorityChanged;

		public virtual OnProgress OnProgress
		{
			get { return _onProgress; }
			set { _onProgress = value; }
		}

		public virtual Exception Error
		{
			get { return _error; }
		}

		public virtual RequestPriority Priority
		{
			get { return _priority; }
			set
			{
				if (_priority == value)
				{
					return;
				}
				_priority = value;
				var handler = PriorityChanged;
				if (handler != null)
				{
					handler(value);
				}
			}
		}

		public LoadMode LoadMode { get; private set; }

		public virtual bool IsCanceled
		{
			get { return _isCanceled; }
		}

		public virtual bool IsInProgress { get; protected set; }

		public virtual bool IsFinished { get; protected set; }

		public virtual bool Success
		{
			get { return IsFinished && _error == null; }
		}

		public virtual bool HasErrors
		{
			get { return _error != null; }
		}

		/// <summary>Starts the load; the resource system calls it when a slot is free.</summary>
		public abstract void ProcessRequest();

		/// <summary>A canceled request answers no more; a finished one stays as it is.</summary>
		public virtual void Cancel()
		{
			if (IsFinished || _isCanceled)
			{
				return;
			}
			_isCanceled = true;
			IsInProgress = false;
			var handler = Canceled;
			if (handler != null)
			{
				handler();
			}
		}

		/// <summary>Marks the start of the load.</summary>
		protected void Begin()
		{
			IsInProgress = true;
		}

		/// <summary>Ends the load with its error (null on success); false when it was canceled or already ended.</summary>
		protected bool Finish(Exception error)
		{
			if (IsFinished || _isCanceled)
			{
				return false;
			}
			_error = error;
			IsInProgress = false;
			IsFinished = true;
			var handler = Completed;
			if (handler != null)
			{
				handler();
			}
			return true;
		}

		protected void ReportProgress(float progress)
		{
			var onProgress = OnProgress;
			if (onProgress != null && !_isCanceled)
			{
				onProgress(progress);
			}
		}
	}
}
