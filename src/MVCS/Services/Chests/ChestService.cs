/*
 * Caches the server's regular-chest status and counts down to the next chest, fetching the status
 * again when the countdown runs out. Status() fetches the status, checks it and stores it.
 * StartTimerToNextChest then turns the server delta into a realtime deadline and joins the update
 * queue, and DoUpdate recomputes the remaining time on each tick. OpenAll and SkipByAd copy the
 * chest info from their responses into the cached status and restart the timer, but only once a
 * status has been cached. A CHESTS_DISABLED error switches chests off, drops the cache and
 * dispatches the change signal.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Chest;
using Game.Common;
using Game.Core;
using Game.Logs;
using Game.Mail;
using MVCS.Controller;
using Solvovel.App.MVCS.Installer;
using RestClient;
using RSG;
using UnityEngine;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.Services.Chests
{
	public class ChestService : IChestService, IUpdatable, IDisposable, IChestTimeProvider
	{
		[Inject]
		private Player.IPlayerService _playerService;
		[Inject]
		private IChestResource _chestResource;
		[Inject]
		private ChestStatusChanged _chestStatusChanged;
		
		private IInitializable _initializableImplementation;
		private IChestService _chestServiceImplementation;
		private IMailSubscriber<AppPauseMessage> _mailSubscriberImplementation;

		/// <summary>
		/// Reads false when no player service is injected; the setter then does nothing.
		/// </summary>
		public bool RegularChestsEnabled
		{
			get { return _playerService != null && _playerService.CustomParams.RegularChestsEnabled; }
			private set { if (_playerService != null) { _playerService.CustomParams.RegularChestsEnabled = value; } }
		}

		/// <summary>
		/// Seconds left as computed by the last DoUpdate; the value is not refreshed while the
		/// service is out of the update queue.
		/// </summary>
		public float NextChestDelta
		{
			get { return _deltaTimeToNextChest; }
		}

		public IUpdatable next { get; set; }

		public IUpdatable prev { get; set; }

		private readonly SubLogger _logger = LoggersRepository.Get(typeof(ChestService));
		
		private RegularChestStatusMessage _chestStatus;
		private float _deltaTimeToNextChest;
		/// <summary>
		/// Deadline measured on the Time.realtimeSinceStartup clock, in seconds.
		/// </summary>
		private float _nextChestAt;

		public IPromise<RegularChestOpenRewardMessage> OpenAll()
		{
			return _chestResource.OpenChests()
				.Then(rewardMessage =>
				{
					// Without a cached status, neither the wallet nor the ad state is updated
					// here; the promise still resolves with the reward.
					if (_chestStatus != null)
					{
						ChestRewardSortingHelper.SortReward(rewardMessage.WalletUpdateMessage.ContentDelta);
						_chestStatus.RegularChestInfoLite = rewardMessage.RegularChestInfoLite;
						StartTimerToNextChest(_chestStatus);

						MoneyController.Apply(rewardMessage.WalletUpdateMessage);
						MenuContext.VideoAdStateService.Apply(rewardMessage.RegularChestInfoLite);
					}
				})
				.Catch(HandleError);
		}

		/// <summary>
		/// Resolves with the cache without a request when one exists. With no cache and chests
		/// disabled, it rejects with a plain Exception; otherwise it fetches through Status().
		/// </summary>
		public IPromise<RegularChestStatusMessage> CachedStatus()
		{
			if (_chestStatus == null)
			{
				if (!RegularChestsEnabled)
				{
					return new Promise<RegularChestStatusMessage>((resolve, reject) => { reject(new Exception()); });
				}
				return Status();
			}
			return new Promise<RegularChestStatusMessage>((resolve, reject) => { resolve(_chestStatus); });
		}

		public IPromise<WalletUpdateMessage> CheatAddChest()
		{
			return _chestResource.CheatChestAdd();
		}

		public IPromise<RegularChestInfoLite> SkipByAd(VideoAdInGame placement)
		{
			return _chestResource.SkipByAd(placement)
				.Then(chestInfoLite =>
				{
					if (_chestStatus != null)
					{
						_chestStatus.RegularChestInfoLite = chestInfoLite;
						StartTimerToNextChest(_chestStatus);
						MenuContext.VideoAdStateService.Apply(chestInfoLite);
					}
				});
		}

		public void DoUpdate()
		{
			// Example: with _nextChestAt 120.5 and realtimeSinceStartup 100, the delta is 20.5.
			// Comparing with float.Epsilon makes zero or less count as due.
			_deltaTimeToNextChest = (_nextChestAt - Time.realtimeSinceStartup);
			if (_deltaTimeToNextChest < float.Epsilon)
			{
				// The service leaves the queue before fetching, so later ticks send no further
				// requests while the fetch is pending; StartTimerToNextChest adds it back.
				if (UpdateQueue.IsUpdating(this))
				{
					UpdateQueue.RemoveFromUpdateQueue(this);
				}

				Status();
			}
		}

		public void Dispose()
		{
			if (UpdateQueue.IsUpdating(this))
			{
				UpdateQueue.RemoveFromUpdateQueue(this);
			}
		}

		private IPromise<RegularChestStatusMessage> Status()
		{
			return _chestResource.GetChestStatus()
				.Then(status =>
				{
					// A status that fails these checks is thrown to HandleError, so the previous
					// cache stays. A negative ServerDeltaTime is accepted only when CurrentCount
					// has reached Capacity.
					if (status.RegularChestInfoLite == null)
					{
						throw new ArgumentException("[ChestStatus] Received null ChestInfoLite from server");
					}
					if (status.ChestRewardMessages == null)
					{
						throw new ArgumentException("[ChestStatus] Received null ChestRewardMessages");
					}
					if (status.RegularChestInfoLite.ServerDeltaTime < 0 && status.RegularChestInfoLite.CurrentCount < status.RegularChestInfoLite.Capacity)
					{
						throw new ArgumentException("[ChestStatus] Received wrong ServerDeltaTime");
					}

					_chestStatus = status;
					StartTimerToNextChest(status);
					_chestStatusChanged.Dispatch();
				})
				.Catch(HandleError);
		}

		private void StartTimerToNextChest(RegularChestStatusMessage status)
		{
			// With a negative delta there is no countdown: the deadline keeps its old value and
			// the queue is not joined.
			if (status.RegularChestInfoLite.ServerDeltaTime < 0)
			{
				return;
			}

			// ServerDeltaTime is in milliseconds. Example: 30000 ms at realtime 12.0 gives a
			// deadline of 42.0.
			_nextChestAt = ((float) (status.RegularChestInfoLite.ServerDeltaTime / 1000d)) + Time.realtimeSinceStartup;
			if (_nextChestAt > 0 && !UpdateQueue.IsUpdating(this))
			{
				UpdateQueue.AddToUpdateQueue(this);
			}
		}

		private void HandleError(Exception e)
		{
			var resourceException = e as ResourceException;
			// Only CHESTS_DISABLED clears state; other errors keep the cached status. Every error
			// is passed on so the returned promise rejects.
			if (resourceException != null && resourceException.Code == ResponseError.CHESTS_DISABLED)
			{
				RegularChestsEnabled = false;
				_chestStatus = null;
				_chestStatusChanged.Dispatch();
			}
			throw e;
		}
	}
}
