/*
 * Schedules the requests of bound providers. Enqueue puts a request on the waiting list and hooks
 * its Completed and Canceled events. StartNext then moves waiting requests into the active set and
 * processes them until the limit is reached or nothing waits. When a request ends, its handler
 * drops it from both collections and calls StartNext again, so its slot goes to the next one. The
 * provider list, the waiting list and the active set share one lock, but ProcessRequest and the
 * end handlers run outside it.
 */
using System;
using System.Collections.Generic;
using ZENRIVAN.ResourceSystem.Infrastructure;

namespace ZENRIVAN.ResourceSystem
{
	/// <summary>
	/// Holds the resource providers and runs their requests: at most the given number at once,
	/// the waiting ones started highest priority first, then in arrival order.
	/// </summary>
	public class ResourceSystem
	{
		private readonly int _maxActiveRequests;
		private readonly List<ResourceProvider> _providers = new List<ResourceProvider>();
		private readonly List<ResourceSystemRequest> _waiting = new List<ResourceSystemRequest>();
		private readonly HashSet<ResourceSystemRequest> _active = new HashSet<ResourceSystemRequest>();
		private readonly object _lock = new object();

		public ResourceSystem(int maxActiveRequests)
		{
			// A limit of zero or less becomes 1, so a queue can never stall with nothing allowed
			// to run.
			_maxActiveRequests = Math.Max(1, maxActiveRequests);
		}

		public void Bind(ResourceProvider provider)
		{
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}
			provider.ResourceSystem = this;
			lock (_lock)
			{
				_providers.Add(provider);
			}
		}

		/// <summary>The bound provider of the type; an error when none is bound.</summary>
		public TResourceProvider GetResourceProvider<TResourceProvider>() where TResourceProvider : ResourceProvider
		{
			lock (_lock)
			{
				foreach (var provider in _providers)
				{
					var result = provider as TResourceProvider;
					if (result != null)
					{
						return result;
					}
				}
			}
			throw new InvalidOperationException(string.Format("No resource provider of type '{0}' is bound", typeof(TResourceProvider).Name));
		}

		public int ActiveRequestsCount
		{
			get { lock (_lock) return _active.Count; }
		}

		public int WaitingRequestsCount
		{
			get { lock (_lock) return _waiting.Count; }
		}

		internal void Enqueue(ResourceSystemRequest request)
		{
			Action onEnd = null;
			onEnd = delegate
			{
				// The handler unhooks itself from both events first, so a request that raises
				// Completed and later Canceled is removed and rescheduled only once.
				request.Completed -= onEnd;
				request.Canceled -= onEnd;
				lock (_lock)
				{
					_waiting.Remove(request);
					_active.Remove(request);
				}
				StartNext();
			};
			request.Completed += onEnd;
			request.Canceled += onEnd;
			lock (_lock)
			{
				_waiting.Add(request);
			}
			StartNext();
		}

		private void StartNext()
		{
			while (true)
			{
				ResourceSystemRequest next = null;
				lock (_lock)
				{
					if (_active.Count >= _maxActiveRequests || _waiting.Count == 0)
					{
						return;
					}
					foreach (var request in _waiting)
					{
						// Strict greater-than keeps the earliest of equal priorities: with A(1),
						// B(2), C(2) waiting in that order, B starts, then C, then A.
						if (next == null || request.Priority > next.Priority)
						{
							next = request;
						}
					}
					_waiting.Remove(next);
					_active.Add(next);
				}
				try
				{
					// If the request ends inside this call, its handler runs StartNext again from
					// within this loop; the lock is not held here, so the calls nest instead of
					// blocking.
					next.ProcessRequest();
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogException(e);
					// Dropping the request from the active set frees its slot; its end handlers
					// stay hooked, and the loop goes on with the next waiting request.
					lock (_lock)
					{
						_active.Remove(next);
					}
				}
			}
		}
	}
}
