/*
 * Fetches profiles of the last battle's participants, caches them by player id and passes them to
 * the team tab lines. TryUpdatePlayerProfiles returns early on a fresh cache or when the player's
 * level is below a clan settings threshold. LoadProfiles records the request and StartRequest
 * calls the REST client. A failure schedules a delayed retry on the coroutine runner using the
 * Repeater's timeouts. A success stores the profiles, stops retries and resets the Repeater.
 * _isRunning keeps LoadProfiles from starting a second request while one or a retry is pending.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
using BattleMechs.Client.Message;
using Game;
using Game.Core;
using Game.Logger;
using Game.Logs;
using Scripts.Utils;
using UnityEngine;

namespace MVCS.View.PostCombat
{
	public class PostCombatPlayerProfilesSubService
	{
		/// <summary>
		/// Entries are added or overwritten per response and never removed, so profiles from
		/// earlier requests stay available.
		/// </summary>
		private readonly Dictionary<string, PlayerProfile> _loadedProfiles = new Dictionary<string, PlayerProfile>(12);
		private readonly Repeater _playersListRepeater = new Repeater();
		private readonly SubLogger _logger = LoggersRepository.Get(typeof(PostCombatPlayerProfilesSubService));

		private PostCombatMediator _context;
		private List<GetPlayerInfoMultiStoreRequest.Player> _lastRequest;
		private bool _isRunning;
		private bool _isLoaded;
		private Coroutine _retryCoroutine;
		private DateTime _loadTime;

		public PostCombatPlayerProfilesSubService() { }

		public void Init(PostCombatMediator context)
		{
			_context = context;
		}

		public void Uninit()
		{
			StopRetryCoroutine(true);
		}

		public void TryUpdatePlayerProfiles()
		{
			// Skips the work when the last request had the same participants and succeeded within
			// the last minute.
			if (_context.PlayerProfilesSubService.HasCache())
			{
				return;
			}

			if (Player.level < ClanController.ClanSettings.PostmatchDetailsAvailableFrom)
			{
				return;
			}

			StopRetryCoroutine(true);

			var participantList = MatchUIUtils.GetLastBattlePlayerIds(ApplicationContext.MatchStorage.LastMatchInfo);
			if (participantList.Count > 0)
			{
				LoadProfiles(participantList, _context.View.gameObject, PlayerProfilesLoaded);
			}
		}

		private void PlayerProfilesLoaded()
		{
			var profiles = GetLoadedProfiles();
			foreach (var profile in profiles)
			{
				foreach (var tabLine in _context.View.TeamTabWidget.TeamMemberLines)
				{
					// Every profile is passed to every line, together with its player id.
					tabLine.PlayerClanInfoGot(profile.Value.Player.Id, profile.Value);
				}
			}
		}

		public Dictionary<string, PlayerProfile> GetLoadedProfiles()
		{
			return _loadedProfiles;
		}

		public PlayerProfile GetPlayerInfo(string profileId)
		{
			return _loadedProfiles.ContainsKey(profileId) ? _loadedProfiles[profileId] : null;
		}

		private void GetPlayersListSuccess(GetPlayersResponse result)
		{
			_isLoaded = true;
			_loadTime = DateTime.UtcNow;

			StopRetryCoroutine(true);

			_isRunning = false;

			if (result != null && result.Players != null)
			{
				foreach (var profile in result.Players)
				{
					if (_loadedProfiles.ContainsKey(profile.Player.Id))
					{
						_loadedProfiles[profile.Player.Id] = profile;
					}
					else
					{
						_loadedProfiles.Add(profile.Player.Id, profile);
					}
				}
			}
		}

		private void GetPlayersListError(GameObject referrer, Action loaded, int status, ResponseError code, ErrorMessage message)
		{
			// The finished retry coroutine is still referenced at this point. Clearing it without
			// resetting the Repeater lets StartRetryCoroutine schedule the next attempt with the
			// following timeout.
			StopRetryCoroutine(false);

			_isRunning = false;

			if (referrer != null)
			{
				StartRetryCoroutine(referrer, loaded);
			}
		}

		private bool HasCache()
		{
			var playerIdList = MatchUIUtils.GetLastBattlePlayerIds(ApplicationContext.MatchStorage.LastMatchInfo);
			if (_lastRequest == null)
			{
				return false;
			}

			// The cache stays fresh for one minute after a successful load: a check 59 seconds
			// later can hit it, one 61 seconds later cannot.
			var loadedActual = _isLoaded && DateTime.UtcNow <= _loadTime + TimeSpan.FromMinutes(1f);
			if (!loadedActual)
			{
				return false;
			}

			// Requires the same count and every stored id and store pair to be found in the
			// current list, in any order.
			var sameIds = _lastRequest.Count == playerIdList.Count && _lastRequest.All(x => playerIdList.Any(p => p.Id == x.Id && p.Store == x.Store));
			return sameIds;
		}

		private void LoadProfiles(List<GetPlayerInfoMultiStoreRequest.Player> players, GameObject referrer, Action loaded)
		{
			if (_isRunning)
			{
				return;
			}

			_lastRequest = players.ToList();
			_isLoaded = false;

			// Without a referrer the request is recorded but not sent, so HasCache keeps returning
			// false.
			if (referrer == null)
			{
				return;
			}

			StartRequest(players, referrer, loaded);
		}

		private void StartRequest(List<GetPlayerInfoMultiStoreRequest.Player> players, GameObject referrer, Action loaded)
		{
			_isRunning = true;
			RestApiClient.FriendResource.GetFriendsInfoMultiStore(players, result =>
				{
					GetPlayersListSuccess(result);
					// The cache is updated even when the referrer is gone; only the loaded
					// callback is skipped.
					if (referrer != null)
					{
						loaded.SafeInvoke();
					}
				}, (status, code, message) =>
				{
					GetPlayersListError(referrer, loaded, status, code, message);
				}
			);
		}

		private void StartRetryCoroutine(GameObject referrer, Action loaded)
		{
			if (_retryCoroutine == null)
			{
				_isRunning = true;
				_retryCoroutine = ApplicationContext.CoroutineRunner.Start(GetPlayersListWithDelay(referrer, loaded, _playersListRepeater.NextTimeout()));
			}
		}

		public void StopRetryCoroutine(bool resetPlayerListRepeater)
		{
			if (_retryCoroutine != null)
			{
				ApplicationContext.CoroutineRunner.Stop(_retryCoroutine);
				_retryCoroutine = null;
				_isRunning = false;

				if (resetPlayerListRepeater)
				{
					_playersListRepeater.Reset();
				}
			}
		}

		/// <summary>
		/// The retry rebuilds the participant list from the last match at that moment instead of
		/// reusing the original list.
		/// </summary>
		private IEnumerator GetPlayersListWithDelay(GameObject referrer, Action loaded, float delay)
		{
			yield return new WaitForSeconds(delay);

			if (referrer == null)
			{
				yield break;
			}

			var match = ApplicationContext.MatchStorage.LastMatchInfo;
			StartRequest(MatchUIUtils.GetLastBattlePlayerIds(match), referrer, loaded);
		}
	}
}
