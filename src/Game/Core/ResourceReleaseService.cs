/*
 * Throttles unloading of unused assets. Unload only raises a request flag, and the late update
 * performs one unload once more than the current period has passed since the last finished unload;
 * ForceUnload skips the throttle. The period comes from quality properties each time a match or
 * menu context begins.
 */
using UnityEngine;
using Game.Common;
using Game.Mail;

namespace Game.Core
{
	public class ResourceReleaseService : Service, ILateUpdatable, IMailSubscriber<BegunContextMessage>
	{
		/// <summary>
		/// Zero until a context message arrives, so an early request unloads on the next late
		/// update.
		/// </summary>
		float _unloadPeriod = 0;
		bool _inUpdateQueue = false;
		bool _releaseRequested = false;

		float _lastUnloadTime = 0;

		public ResourceReleaseService()
		{
		}

		public ILateUpdatable next { get; set; }
		public ILateUpdatable prev { get; set; }

		public override void Begin()
		{
			ApplyProperties();

			ApplicationContext.ResourcesService.OnUnloadFinished += OnUnloadFinished;

            MailMessenger.Subscribe<BegunContextMessage>(this);
		}

		void ApplyProperties()
		{
			// The flag stops the service being queued twice.
			if (!_inUpdateQueue)
			{
				_inUpdateQueue = true;
				UpdateQueue.AddToLateUpdateQueue(this);
			}
		}

		public override void End()
		{
            MailMessenger.Unsubscribe<BegunContextMessage>(this);

			if (_inUpdateQueue)
			{
				UpdateQueue.RemoveFromLateUpdateQueue(this);
			}
		}

		public void MailReceived(BegunContextMessage message)
		{
			if (message.ContextType == typeof(MatchContext))
			{
                _unloadPeriod = ApplicationContext.QualityService.GetQualityProperties<Game.LOD.CommonQualityProperties>().UnloadPeriodImGameplay;
			}
			else if (message.ContextType == typeof(MenuContext))
			{
                _unloadPeriod = ApplicationContext.QualityService.GetQualityProperties<Game.LOD.CommonQualityProperties>().UnloadPeriodInMenu;
			}
		}

		public void DoLateUpdate()
		{
			if (!_releaseRequested) return;

			if (Time.time - _lastUnloadTime > _unloadPeriod)
			{
				ApplicationContext.ResourcesService.UnloadAllUnused();
				// Requests that arrive while waiting merge into this single unload.
				_releaseRequested = false;
			}
		}

		void OnUnloadFinished()
		{
			_lastUnloadTime = Time.time;
		}

		public void Unload()
		{
			_releaseRequested = true;
		}

		public void ForceUnload()
		{
			ApplicationContext.ResourcesService.UnloadAllUnused();
		}
	}
}
