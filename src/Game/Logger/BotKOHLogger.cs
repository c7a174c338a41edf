/*
 * Records capture-zone activity into the bot match log and submits it to the territory-control
 * battle endpoint. Start first lets the base logger build the log, then subscribes to five zone
 * mail messages and stamps a unique id, the scene name and the spawn preset. Each mail handler
 * turns a zone message into a flag event through the inherited AddEvent, then marks the message
 * read. Sending first checks that the local player has a spawn event. It then checks whether a
 * finish event exists, appending an abort event when it does not, before it closes the log and
 * posts it. Failed or not-ready submissions are retried through the base class coroutines.
 */
using System;
using System.Collections;
using Game.Mail;
using Game.Match;
using Game.Team;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Battle;
using BattleMechs.Client;
using BattleMechs.Client.Message.Battle.Event;
using BattleMechs.Client.Message.Party;

namespace Game.Logger
{
    public class BotKOHLogger :
		BotMatchLogger,
        IMailSubscriber<ZoneStateChanged>,
        IMailSubscriber<ActorStartCapturingZoneMessage>,
        IMailSubscriber<ActorStopCapturingZoneMessage>,
        IMailSubscriber<ActorStartStealingZoneMessage>,
        IMailSubscriber<ActorStopStealingZoneMessage>
    {
        protected override void Start()
        {
            // base.Start runs InitBattleLog, which creates _log with the generic id, so the id and
            // map name below must be set afterwards or they would be overwritten.
            base.Start();
            MailMessenger.Subscribe<ZoneStateChanged>(this);
			MailMessenger.Subscribe<ActorStartCapturingZoneMessage>(this);
			MailMessenger.Subscribe<ActorStopCapturingZoneMessage>(this);
			MailMessenger.Subscribe<ActorStartStealingZoneMessage>(this);
			MailMessenger.Subscribe<ActorStopStealingZoneMessage>(this);

			// A fresh GUID per logger gives each submitted log its own id: the prefix followed by
			// 36 characters.
			_log.id = "bot_koh_match_log_" + System.Guid.NewGuid().ToString();
			_log.mapName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

			SetSpawnPointPreset();
		}

		protected override void Unsubscribe()
		{
			base.Unsubscribe();
            MailMessenger.Unsubscribe<ZoneStateChanged>(this);
			MailMessenger.Unsubscribe<ActorStartCapturingZoneMessage>(this);
			MailMessenger.Unsubscribe<ActorStopCapturingZoneMessage>(this);
			MailMessenger.Unsubscribe<ActorStartStealingZoneMessage>(this);
			MailMessenger.Unsubscribe<ActorStopStealingZoneMessage>(this);
		}

		private void SetSpawnPointPreset()
		{
			// With no active match the index falls back to -1, giving preset_-1; a match with
			// index 2 gives preset_2.
			int spawnPresetIndex = Match.Match.instance != null ? Match.Match.instance.SpawnPresetIndex : -1;
			_log.spawnType = "preset_" + spawnPresetIndex;
		}

		protected override void InitBattleLog()
		{
			base.InitBattleLog();
		}

        private string GetZoneId(ICaptureZoneController captureZone)
        {
            return captureZone.Id.ToString();
        }

        /// <summary>
        /// A log is sent only once the local player's id is known and a SpawnEvent for that id
        /// exists; both come from OnPlayerInstanceChanged and OnMemberAdded in the base class.
        /// </summary>
        private bool CheckIsLogValid()
        {
            if(string.IsNullOrEmpty(_playerActorId))
            {
                return false;
            }

            SpawnEvent findedSpawn = GetEvents<SpawnEvent>().Find(se => se.playerId == _playerActorId);
			if(findedSpawn == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when a BattleFinishedEvent exists, also marking the match completed, or
        /// when an abort was already recorded. Otherwise it appends a BattleAbortedEvent and
        /// returns false; the cause is DISCONNECT when Photon is no longer connected. If the log is
        /// already closed, AddEvent drops that abort, so repeat calls keep returning false.
        /// </summary>
        private bool CheckMatchFinishedEvent()
        {
            if(GetEvents<BattleFinishedEvent>().Count <= 0)
            {
                if(GetEvents<BattleAbortedEvent>().Count > 0)
                {
                    return true;
                }

                BattleAbortedEvent battleAbortedEvent = new BattleAbortedEvent()
                {
                    playerId = _playerActorId,
                    abortCause = PhotonNetwork.connected ? "NORMAL" : "DISCONNECT"
                };
                AddEvent(battleAbortedEvent);

                return false;
            }

            _matchCompleted = true;
            return true;
        }

        /// <summary>
        /// An invalid log goes to onFail with code 200 and UNKNOWN, and no request is made. The log
        /// is closed before submission so nothing more can be appended, and reading log copies the
        /// current events into the payload array.
        /// </summary>
        public void SendMatchLog(Action<BattleResultMessage> onSuccess, ErrorCallback onFail)
        {
            if(!CheckIsLogValid())
            {
                onFail(200, ResponseError.UNKNOWN, null);
                return;
            }

            if(!CheckMatchFinishedEvent())
            {
                _matchInterupted = true;
            }

			_logClosed = true;
			RestApiClient.BattleResource.TerritoryControlSubmit(log, onSuccess, onFail);
		}

		/// <summary>
		/// The base part unsubscribes and stores the last damage. The finish check here may append
		/// the abort event while the log is still open. The overload below then repeats the check,
		/// now finds the abort and returns true, leaving _matchInterupted as already set here.
		/// </summary>
		public override void SendMatchLog()
		{
            base.SendMatchLog();

            if(!CheckIsLogValid())
            {
                return;
            }

            if(!CheckMatchFinishedEvent())
            {
                _logClosed = true;
                _matchInterupted = true;
            }

            SendMatchLog(BattleResultMessageRecieved, BattleResultMessageError);
        }

        /// <summary>
        /// Skipped for interrupted matches. A TERRITORY_CONTROL_NOT_READY failure cancels running
        /// coroutines and retries after one second through DelayedGetResults; any other failure
        /// goes to BattleResultMessageError, which schedules a watchdog resend.
        /// </summary>
        public override void GetFinalScores()
		{
            if(_matchInterupted)
            {
                return;
            }

    		SendMatchLog(BattleResultMessageRecieved, (errC, failReason, emsg) =>
    		{
                StopAllCoroutines();
                _awaitingLogSend = false;

                if (failReason == ResponseError.BATTLE_ERROR_BATTLE_TERRITORY_CONTROL_NOT_READY)
                {
                    StartCoroutine(DelayedGetResults());
                }
                else
                {
                    BattleResultMessageError(errC, failReason, emsg);
                }
    		});
        }

        private IEnumerator DelayedGetFinalScore()
        {
            yield return new UnityEngine.WaitForSeconds(1.5f);
            GetFinalScores();
        }

        /// <summary>
        /// Only transitions into Stolen or Captured produce an event; other states, and a null zone
        /// controller, are just marked read.
        /// </summary>
        public void MailReceived(ZoneStateChanged message)
        {
            var captureZone = message.ZoneController;

            if (captureZone == null)
            {
                MailMessenger.MarkMessageAsRead(message);
                return;
            }

            switch(captureZone.State)
            {
                case ZoneState.Stolen:
                    OnZoneStolen(captureZone);
                    break;
                case ZoneState.Captured:
                    OnZoneCaptured(captureZone);
                    break;
            }

            MailMessenger.MarkMessageAsRead(message);
        }

        /// <summary>
        /// playerId comes from the base actor-id map, so an actor never registered through
        /// OnMemberAdded gives a null playerId.
        /// </summary>
        public void MailReceived(ActorStartCapturingZoneMessage message)
		{
            ICaptureZoneController captureZone = message.ZoneController;
            FlagInstallationStartEvent flagInstallationStartEvent = new FlagInstallationStartEvent()
			{
                playerId = GetActorId(message.Actor),
                baseId = GetZoneId(captureZone)
			};

            AddEvent(flagInstallationStartEvent);
            MailMessenger.MarkMessageAsRead(message);
		}

        public void MailReceived(ActorStopCapturingZoneMessage message)
		{
            ICaptureZoneController captureZone = message.ZoneController;
            FlagInstallationEndEvent flagInstallationEndEvent = new FlagInstallationEndEvent()
			{
                playerId = GetActorId(message.Actor),
                baseId = GetZoneId(captureZone)
			};

            AddEvent(flagInstallationEndEvent);
            MailMessenger.MarkMessageAsRead(message);
		}

        public void MailReceived(ActorStartStealingZoneMessage message)
		{
            ICaptureZoneController captureZone = message.ZoneController;
            FlagStealingStartEvent flagStealingStartEvent = new FlagStealingStartEvent()
			{
                playerId = GetActorId(message.Actor),
                baseId = GetZoneId(captureZone)
			};

            AddEvent(flagStealingStartEvent);
            MailMessenger.MarkMessageAsRead(message);
		}

        public void MailReceived(ActorStopStealingZoneMessage message)
		{
            ICaptureZoneController captureZone = message.ZoneController;
            FlagStealingEndEvent flagStealingEndEvent = new FlagStealingEndEvent()
			{
                playerId = GetActorId(message.Actor),
                baseId = GetZoneId(captureZone)
			};

            AddEvent(flagStealingEndEvent);
            MailMessenger.MarkMessageAsRead(message);
		}

        /// <summary>
        /// Zone ownership events carry only the zone id, with no player id.
        /// </summary>
        private void OnZoneStolen(ICaptureZoneController captureZone)
        {
            FlagStolenEvent flagStolenEvent = new FlagStolenEvent()
            {
                baseId = GetZoneId(captureZone)
            };
            AddEvent(flagStolenEvent);
        }

        private void OnZoneCaptured(ICaptureZoneController captureZone)
		{
            FlagInstalledEvent flagInstalledEvent = new FlagInstalledEvent()
            {
                baseId = GetZoneId(captureZone)
            };
            AddEvent(flagInstalledEvent);
        }

		/// <summary>
		/// Adds the finish reason and both team scores from the current match's kohGame; the match
		/// is expected to implement IKOHMatch. A finish reason other than Kills, Scores or Timeout
		/// leaves finishType at its default.
		/// </summary>
		protected override BattleFinishedEvent GetMatchFinishedEvent(MatchState newMatchState)
		{
			IKOHMatch match = Match.Match.instance as IKOHMatch;

			BattleFinishedEvent matchFinishedEvent = new BattleFinishedEvent()
			{
				result = newMatchState == MatchState.Draw
					? BattleResult.DRAW
					: newMatchState == MatchState.Victory
					  ? BattleResult.WIN
					  : BattleResult.LOSE
			};

			switch (match.kohGame.finishReason)
			{
				case KOHGame.FinishReason.Kills:
					matchFinishedEvent.finishType = FinishType.KILLS;
					break;
				case KOHGame.FinishReason.Scores:
					matchFinishedEvent.finishType = FinishType.SCORES;
					break;
				case KOHGame.FinishReason.Timeout:
					matchFinishedEvent.finishType = FinishType.TIMEOUT;
					break;
			}

			matchFinishedEvent.ownTeamScore = match.kohGame.friendsScore;
			matchFinishedEvent.foreignTeamScore = match.kohGame.foesScore;

			return matchFinishedEvent;
		}
	}
}
