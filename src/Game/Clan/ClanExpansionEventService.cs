/*
 * Runs the clan expansion event: it checks whether the event window is open, serves cached
 * progress joined with settings, sends donations, and posts a mail when the window closes.
 * Settings and progress come from one shared config instance, and every result waits on the
 * settings awaiter before being delivered. Callers get results only while their holder is still
 * valid.
 */
using Game.Core;
using Game.Mail;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Festival;
using BattleMechs.Client.Message;
using UnityEngine;
using GameLog = Game.Logs.LoggersRepository;
using SubLogger = Game.Logs.SubLogger;

namespace Game.Clan
{
	public class ClanExpansionEventService : Service
	{
		private readonly ClanExpansionEventConfigs _configs = new ClanExpansionEventConfigs();
		private readonly SubLogger _logger = GameLog.Get(typeof(ClanExpansionEventService));
		/// <summary>
		/// Holder of the in-flight donation request; End releases it.
		/// </summary>
		private Holder _donationHolder;
		/// <summary>
		/// Set to true once the end-of-event timer has been scheduled.
		/// </summary>
		private bool? _active;
		private Coroutine _timeLeftCoroutine;

		public override void Begin()
		{
			base.Begin();
			// A change of clan drops cached progress; End unsubscribes.
			MenuContext.ClanController.OnMyClanUpdated += OnMyClanUpdated;
		}

		public override void End()
		{
			_donationHolder.SafeRelease();

			if (MenuContext.ClanController != null)
			{
				MenuContext.ClanController.OnMyClanUpdated -= OnMyClanUpdated;
			}

			ReleaseTimeLeftCoroutine();

			base.End();
		}

		/// <summary>
		/// The callback reports true only when the settings window contains the current
		/// server-derived time.
		/// </summary>
		public void IsEventActive(Holder holder, Action<bool> callback)
		{
			_configs.Settings.Await(settings =>
			{
				var isActive = false;
				var now = ServerTimeUtils.LocalTimeFromServerTime();

				if (settings != null)
				{
					isActive = IsActive(settings, now);
				}
				
				if (isActive)
				{
					// Warms the progress cache with a throwaway holder and no callback.
					GetEventInfo(new SimpleHolder(), null);

					// Schedules the timer only on the first active check, so repeated calls don't
					// stack timers.
					if (!_active.HasValue || !_active.Value)
					{
						if (_timeLeftCoroutine != null)
						{
							ReleaseTimeLeftCoroutine();
						}

						_active = true;
						
						// For example, AvailableTo 90 seconds after now runs OnFinished in 90
						// seconds.
						var timeLeft = settings.AvailableTo - now;
						_timeLeftCoroutine = ApplicationContext.CoroutineRunner.ExecuteAfterSeconds(OnFinished,
							(float) timeLeft.TotalSeconds);
					}
				}

				if (holder.SafeCheck())
				{
					callback.Invoke(isActive);
				}
			});
		}

		/// <summary>
		/// Returns whether valid progress was cached and settings were already loaded before the
		/// request started.
		/// </summary>
		public bool GetEventInfo(Holder holder, Action<ClanExpansionEventCompositeInfo> callback)
		{
			var cached = _configs.ProgressInfo.HasValidCache() && _configs.Settings.CheckCondition();
			
			_configs.ProgressInfo.Retain(
				(info, error) =>
				{
					_configs.Settings.Await(settings =>
					{
						holder.SafeDeliver(
							() =>
							{
								var now = ServerTimeUtils.LocalTimeFromServerTime();
								// Activity is rechecked at delivery, so an event that ended
								// meanwhile yields null.
								if (IsActive(settings, now))
								{
									callback.SafeInvoke(CombineInfo(settings, info));
								}
								else
								{
									callback.SafeInvoke(null);
								}
							}
						);
					});
				}
			);

			return cached;
		}

		/// <summary>
		/// Sends the pack's currency and price, then delivers combined info on success or the error
		/// code on failure.
		/// </summary>
		public Holder Donate(ClanExpansionPrice pack,
			Action<ClanExpansionEventCompositeInfo, ResponseError?> callback)
		{
			// Returned to the caller to gate delivery, separate from the request holder kept in
			// _donationHolder.
			var userHolder = new SimpleHolder(); 
			_donationHolder = RestApiClient.ClanResource.DonateFunds(
				string.Empty, 
				pack.Currency, 
				pack.Price,
				info =>
				{
					// The donation response replaces cached progress so later reads skip a
					// request.
					_configs.ProgressInfo.ForceUpdateCache(info);
					// Temporal solution for a balance request after a donation
					Player.LoadLightInfo(null, null);
					
					_configs.Settings.Await(settings =>
					{
						userHolder.SafeDeliver(
							() => callback.Invoke(CombineInfo(settings, info), null)
						);
					});
				}, 
				(status, code, message) =>
				{
					userHolder.SafeDeliver(
						() => callback.Invoke(null, code)
					);
				}
			);

			return userHolder;
		}
		
		private bool IsActive(ClanExpansionSettings settings, DateTime now)
		{
			// The window includes AvailableFrom but excludes AvailableTo.
			return settings != null && settings.AvailableFrom <= now && settings.AvailableTo > now;
		}

		private void ReleaseTimeLeftCoroutine()
		{
			_timeLeftCoroutine.May(ApplicationContext.CoroutineRunner.Stop);
			_timeLeftCoroutine = null;
		}

		/// <summary>
		/// Fires when the event window closes: clears cached progress and posts a finished mail.
		/// </summary>
		private void OnFinished()
		{
			_configs.ProgressInfo.ForceRemoveCache();

			MailMessenger.AddMessageToInbox(new ClanExpansionFinishedMailMessage());
		}

		/// <summary>
		/// Returns null unless settings and info both exist and either info has no next-state
		/// requirements or at least MinRequiredPackCount (1) prices; one price with requirements
		/// passes, zero prices with requirements fails.
		/// </summary>
		private static ClanExpansionEventCompositeInfo CombineInfo(ClanExpansionSettings settings,
			FestivalInfo info)
		{
			ClanExpansionEventCompositeInfo result = null;

			var isSetupCompleted = settings != null && info != null; 
			var customized = isSetupCompleted && info.NextStateRequirements == null;
			var hasPrices = isSetupCompleted && info.ExpansionPrices != null && info.ExpansionPrices.Count >= ClanExpansionEventConfigs.MinRequiredPackCount;

			if (customized || hasPrices)
			{
				result = new ClanExpansionEventCompositeInfo
				{
					Settings = settings,
					Info = info
				};
			}
			else
			{
				var logger = GameLog.Get(typeof(ClanExpansionEventService));
			}

			return result;
		}

		private void OnMyClanUpdated(bool isClanMember, bool rebuildInterface)
		{
			_configs.ProgressInfo.ForceRemoveCache();
		}
	}
}
