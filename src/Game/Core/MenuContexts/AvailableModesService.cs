/*
 * Works out which game modes the menu offers from the server's custom params, keeping Skirmish
 * apart from the rest, and tracks one highlighted new mode with its countdown. Begin runs
 * UpdateSettings once the player is loaded. UpdateSettings rebuilds both lists, then
 * UpdateModesState reads the timer flag. ScheduleUpdateState then picks the active new mode and
 * schedules UpdateModesState again at the next start or finish boundary, so availability refreshes
 * on its own. Times are server milliseconds; the time-left values are converted to seconds.
 */
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message;
using Game.ClientCommons.Extensions;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace Game.Core.MenuContexts
{
    public class AvailableModesService : Service
    {
        #region Properties

        public List<GameMode> AvailableGameModes { get; private set; }

        public List<GameMode> SkirmishAvailableGameModes { get; private set; }
        
        public GameMode? NewMode => _activeNewMode.SafeGetGameMode();
        
        public ModeParams NewModeParams => _activeNewMode;
        
        /// <summary>
        /// True when a new mode is in its window or a skirmish is active, meaning the player has a
        /// mode choice to make.
        /// </summary>
        public bool NeedChooseGameMode => IsNewModeAvailable() || IsSkirmishAvailable;

        private bool _shouldShowNewModeTimer;
        private ModeParams _activeNewMode;
        /// <summary>
        /// At most one pending refresh; each scheduling stops the previous one first.
        /// </summary>
        private Coroutine _sheduledUpdateCoroutine;

        #endregion

        #region Life cycle
        
        public override void Begin()
        {
            AvailableGameModes = new List<GameMode>();
            SkirmishAvailableGameModes = new List<GameMode>();
            
            if (Player.isLoaded)
                UpdateSettings();
            else
                Player.playerLoadedEvent += UpdateSettings;
        }

        public override void End()
        {
            Player.playerLoadedEvent -= UpdateSettings;
            if (_sheduledUpdateCoroutine != null)
                ApplicationContext.CoroutineRunner.Stop(_sheduledUpdateCoroutine);
        }
        
        #endregion

        #region Public Methods

        public bool IsNewModeAvailable()
        {
            // A modeFinish of 0 or less means no end. For example, finish 5000 with now 3000
            // counts as available.
            return _activeNewMode != null && (_activeNewMode.modeFinish <= 0 || _activeNewMode.modeFinish > ServerTimeUtils.currentServerTime);
        }

        public bool IsNewModeAvalilableInSquads()
        {
            return _activeNewMode != null && _activeNewMode.AvailableForSquads;
        }

        public long NewModeTimeLeft()
        {
            if (!IsNewModeAvailable())
                return -1;

            // Converts milliseconds to whole seconds, so 125500 ms left gives 125. With no finish
            // time the result is negative, and ShouldShowTimer then returns false.
            return (_activeNewMode.modeFinish - ServerTimeUtils.currentServerTime)/1000;
        }
        

        public bool ShouldShowTimer()
        {
            return _shouldShowNewModeTimer && (NewModeTimeLeft() > 0);
        }

        #endregion

        #region Skirmish

        private ModeParams _skirmishModeParams;
        public bool IsSkirmishAvailable =>  _skirmishModeParams != null && _skirmishModeParams.modeEnabled && ClientCommons.Extensions.ModeParamsExtension.IsActive(_skirmishModeParams, ServerTimeUtils.currentServerTime);
        
        public float SkirmishTimeLeft
        {
            get
            {
                if (!IsSkirmishAvailable)
                    return -1;
                return (_skirmishModeParams.modeFinish - ServerTimeUtils.currentServerTime) / 1000;
            }
        }

        public bool IsSkirmishAvailableForSquads => _skirmishModeParams != null && _skirmishModeParams.AvailableForSquads; 
        
        /// <summary>
        /// Seconds until the next skirmish boundary plus one, so the refresh lands just after it. A
        /// start 10000 ms ahead gives 11; after the finish, or with no params, it is -1.
        /// </summary>
        public float SkirmishUpdateTime
        {
            get
            {
                if(_skirmishModeParams == null)
                    return -1;
                var currentTime = ServerTimeUtils.currentServerTime;
                float shouldWait = -1;
                if (currentTime < _skirmishModeParams.modeStart)
                {
                    shouldWait = (_skirmishModeParams.modeStart - currentTime) / 1000 + 1;
                }
                else
                {
                    if (currentTime < _skirmishModeParams.modeFinish)
                    {
                        shouldWait = (_skirmishModeParams.modeFinish - currentTime) / 1000 + 1;
                    }
                }

                return shouldWait;
            }
        }

        #endregion
        
        #region Private stuff

        private void UpdateSettings()
        {
            // Unsubscribing here makes the handler run only once, even when Begin added it.
            Player.playerLoadedEvent -= UpdateSettings;  

            AvailableGameModes.Clear(); 
            SkirmishAvailableGameModes.Clear();

            if (Player.serverCustomParamsData.modes == null)
            {
                UpdateModesState();
                return;
            }

            foreach (var mParams in Player.serverCustomParamsData.modes.modeParamsList)
            {
                var type = mParams.SafeGetGameType();
                // Disabled modes are dropped except Skirmish. Skirmish is kept so
                // IsSkirmishAvailable can still read modeEnabled from its params.
                if (mParams == null || (!mParams.modeEnabled && (type != GameType.Skirmish)))
                    continue;
                
                var mode = mParams.SafeGetGameMode();
                if (!mode.HasValue)
                    continue;
                
                if (type == GameType.Skirmish)
                {
                    SkirmishAvailableGameModes.Add(mode.Value);
                    // With several Skirmish entries, the last one's params are the ones kept.
                    _skirmishModeParams = mParams;
                }
                else
                    AvailableGameModes.Add(mode.Value);
            }

            UpdateModesState();
        }

        private void ScheduleUpdateState()
        {
            var now = ServerTimeUtils.currentServerTime;

            // Considers only modes flagged new that are not finished and are not Skirmish.
            var newModes =
                Player.serverCustomParamsData.modes.modeParamsList.FindAll(x =>
                    x.NewMode && 
                    !x.IsFinished(now) &&
                    (x.SafeGetGameType() != GameType.Skirmish));

            // With no such modes, nothing is rescheduled and _activeNewMode keeps its previous
            // value.
            if (newModes.IsNullOrEmpty())
                return;

            float waitTime = -1;
            foreach (var x in newModes)
            {
                var state = x.GetState(now);
                if (state == ModeParamsExtension.ModeParamsState.NotStarted)
                {
                    var startTime = (x.modeStart - now) / 1000 + 1;
                    if (waitTime > startTime)
                        waitTime = startTime;
                    // Clears the flag on the shared params entry, so later passes skip this mode.
                    x.NewMode = false;
                }
                else
                {
                    var finishTime = (x.modeFinish - now) /1000 + 1;
                    // Among started modes, the one finishing first sets the wait and becomes the
                    // active new mode. Finishes 60 s and 30 s ahead give a 31 s wait, with the
                    // second mode active.
                    if (waitTime < 0 || waitTime > finishTime)
                    {
                        waitTime = finishTime;
                        _activeNewMode = x;
                    }
                }
            }

            var skrishUpdateTime = SkirmishUpdateTime; 
            // A sooner skirmish boundary shortens the wait so skirmish availability also refreshes
            // on time.
            if (skrishUpdateTime > 0)
                waitTime = Mathf.Min(waitTime, skrishUpdateTime);

            if (_sheduledUpdateCoroutine != null)
                ApplicationContext.CoroutineRunner.Stop(_sheduledUpdateCoroutine);

            _sheduledUpdateCoroutine = ApplicationContext.CoroutineRunner.ExecuteAfterSeconds(UpdateModesState, waitTime);
        }

        private void UpdateModesState()
        {
            // Without a modes section nothing is scheduled, and the timer flag and active mode
            // keep their previous values.
            if (Player.serverCustomParamsData.modes == null)
                return;

            _shouldShowNewModeTimer = Player.serverCustomParamsData.modes.showTimer;
            ScheduleUpdateState();
        }
        
        #endregion
    }
}
