/*
 * Runs a countdown that spawns the player's next mech automatically in free-for-all matches while
 * the player has no actor. Begin sets things up when the match starts, or at once if it is already
 * past that state. OnMatchStarted listens for actor changes and preset mail, picks the first
 * non-empty slot, and starts the countdown if no actor exists. When the actor disappears, the
 * service chooses a ready slot, or a slot to resurrect if tokens allow, and starts the countdown.
 * When an actor appears or the match finishes, it stops. The countdown waits the configured delay
 * and then any disconnection. It then mails AutoSpawnCountdownFinished, while AutoSpawnTimeChanged
 * mail tells listeners the target server time, or -1 when stopped.
 */
using System.Collections.Generic;
using Game.Actor;
using Game.Mail;
using Game.Match;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace Game.Core
{
    public class AutoSpawnService: Service, IMailSubscriber<PresetChangedMailMessage>
    {
        /// <summary>
        /// Slot to spawn next; -1 means nothing to spawn, which HaveMechToAutoSpawn reports as
        /// false.
        /// </summary>
        private int _nextMechIndex;

        /// <summary>
        /// Non-null while a countdown is held; StartSpawnCoroutine checks it so no second countdown
        /// starts.
        /// </summary>
        private Coroutine _coroutine;

        /// <summary>
        /// Server time in milliseconds when the countdown ends, or -1 when none is pending.
        /// </summary>
        private long _autospawnAt;

        public AutoSpawnService()
        {
        }

        /// <summary>
        /// Fills the slot list with 0..count-1, for example count 3 gives [0,1,2]. Outside
        /// free-for-all the list stays empty, so both candidate searches return -1.
        /// </summary>
        public void SetActorsCount(int count)
        {
            if (IsFreeForAll)
            {
                _slotsIndex.Clear();
                for (int i = 0; i < count; i++)
                {
                    _slotsIndex.Add(i);
                }
            }
        }

        public bool HaveMechToAutoSpawn
        {
            get { return _nextMechIndex >= 0; }
        }

        #region Init and Deinit

        public override void Begin()
        {
            // When auto-spawn is not allowed, nothing is subscribed; removing those event handlers
            // in End then does nothing.
            if (!AutoSpawnIsAllowed)
                return;
            if (Match.Match.instance.matchState == MatchState.MatchStart)
            {
                Match.Match.instance.MatchStartedEvent += OnMatchStarted;
            }
            else
            {
                // The match is already running, so setup happens immediately instead of waiting
                // for the start event.
                OnMatchStarted();
            }
            Match.Match.instance.MatchFinishedEvent += OnMatchFinished;
        }
        
        public override void End()
        {
            PlayerActor.InstanceChangedEvent -= OnActorChanged;

            if (Match.Match.instance != null)
            {
                Match.Match.instance.MatchStartedEvent -= OnMatchStarted;
                Match.Match.instance.MatchFinishedEvent -= OnMatchFinished;
            }
            
            MailMessenger.Unsubscribe<PresetChangedMailMessage>(this);
            _coroutine.May(x => ApplicationContext.CoroutineRunner.Stop(x));
        }

        #endregion
        
        #region Match Hooks

        private void OnMatchStarted()
        {
            PlayerActor.InstanceChangedEvent += OnActorChanged;
            MailMessenger.Subscribe<PresetChangedMailMessage>(this);
            // The first pick comes from the presets service, not ChooseNextMech, because no slot
            // has been used yet.
            _nextMechIndex = MatchContext.MatchPresetsService.GetFirstNonEmptySlot();
            if (PlayerActor.instance == null)
                StartSpawnCoroutine();
        }

        private void OnMatchFinished(MatchState finishState, MatchState previousMatchState)
        {
            StopSpawnCoroutine();
        }

        #endregion
        
        #region Auto spawn coroutine

        private void StartSpawnCoroutine()
        {
            // An already running countdown keeps its original deadline.
            if (_coroutine != null)
                return;
            _coroutine = ApplicationContext.CoroutineRunner.Start(AutoSpawnCoroutine()) ;
            MailMessenger.AddMessageToInbox(new AutoSpawnTimeChanged(_nextMechIndex, _autospawnAt));
        }
        
        private void StopSpawnCoroutine()
        {
            _coroutine.May(x => ApplicationContext.CoroutineRunner.Stop(x));
            _coroutine = null;
            // Both the field and the mail use -1 to tell listeners no countdown is pending.
            _autospawnAt = -1;
            MailMessenger.AddMessageToInbox(new AutoSpawnTimeChanged(-1, _autospawnAt));
        }

        private System.Collections.IEnumerator AutoSpawnCoroutine()
        {
            // The delay is in seconds and server time in milliseconds; a 10 s delay gives now +
            // 10000.
            _autospawnAt = ServerTimeUtils.currentServerTime +  AutoSpawnDelay * 1000;
            yield return new WaitForSeconds(AutoSpawnDelay);
            if (HaveMechToAutoSpawn)
            {
                // Waiting for the connection can run past _autospawnAt; the announced deadline is
                // not updated meanwhile.
                if (!Match.Match.instance.MatchIsConnected())
                    yield return new WaitUntil(() => Match.Match.instance.MatchIsConnected());
                // This service does not spawn the mech itself; it announces the chosen slot by
                // mail for a subscriber to act on.
                MailMessenger.AddMessageToInbox(new AutoSpawnCountdownFinished(_nextMechIndex));
            }
            _autospawnAt = -1;
        }

        /// <summary>
        /// Prefers a slot ready for action; only if none is ready and resurrection is allowed,
        /// enabled and affordable does it look for a slot to resurrect, else -1.
        /// </summary>
        public int ChooseNextMech()
        {
            if (!AutoSpawnIsAllowed)
                return -1;

            var candidate = CandidateToSpawn();
            if (candidate >= 0)
                return candidate;

            if (!AutoResurrectionIsAllowed || !MatchContext.ResurrectionService.IsEnabled || !MatchContext.ResurrectionService.HaveEnoughTokens())
                return -1;

            return CandidateToResurrection();
        }
        #endregion

        #region Event handling

        private void OnActorChanged(IActor actor)
        {
            // An actor now exists, so any pending countdown is cancelled.
            if (PlayerActor.instance != null)
            {
                StopSpawnCoroutine();
                return;
            }
        
            // The actor is gone, so the next slot is chosen again and the countdown started.
            _nextMechIndex = ChooseNextMech();
            StartSpawnCoroutine();
        }
        
        #endregion

        #region AutoSpawn property shortcuts
        
        private bool IsFreeForAll => Match.Match.instance is FreeForAllMatch;
        
        private bool AutoSpawnIsAllowed => AutoSpawnDelay > 0 && IsFreeForAll;
        
        /// <summary>
        /// Missing custom params give -1, which turns auto-spawn off through AutoSpawnIsAllowed.
        /// </summary>
        private int AutoSpawnDelay => Player.CustomParamsData == null ? -1 : Player.CustomParamsData.AutospawnDurationSec;

        /// <summary>
        /// AutoSpawnIsAllowed is checked first, which guarantees CustomParamsData is non-null when
        /// the flag is read.
        /// </summary>
        private bool AutoResurrectionIsAllowed => AutoSpawnIsAllowed && Player.CustomParamsData.AutospawnForResurrectionTokens;

        private readonly List<int> _slotsIndex = new List<int>();

        #endregion

        #region Spawn algorithm shortcuts
        
        private int CandidateToSpawn()
        {
            // Returns a position in _slotsIndex. This equals the slot number because
            // SetActorsCount fills the list with 0..count-1. Returns -1 when no slot is ready.
            return _slotsIndex.FindIndex(i => SpawnPanelUtilities.GetSpawnElementStateByIndex(i) == SpawnElementState.ReadyForAction);
        }

        private int CandidateToResurrection()
        {
            return _slotsIndex.FindIndex(i => SpawnPanelUtilities.GetSpawnElementStateByIndex(i) == SpawnElementState.ReadyForResurrection);
        }

        #endregion

        #region Mail reactions

        public void MailReceived(PresetChangedMailMessage message)
        {
            // A preset change resets the choice to the first non-empty slot and announces it
            // again, keeping the current deadline.
            _nextMechIndex = MatchContext.MatchPresetsService.GetFirstNonEmptySlot();
            MailMessenger.AddMessageToInbox(new AutoSpawnTimeChanged(_nextMechIndex, _autospawnAt));
        }

        #endregion
    }
}
