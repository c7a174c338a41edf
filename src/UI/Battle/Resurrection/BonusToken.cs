/*
 * HUD token showing the player's current multi-kill streak while token resurrection is on. When
 * the player actor gets a multi-kill, it shows "X" plus the streak and plays the streak animation.
 * It then uses the MultiKill status effect's end time to schedule a blink shortly before the
 * effect ends. It follows the player actor's status effects and resets when that effect turns off
 * or the actor becomes null. If the feature is off at Start, the token hides itself and runs Init
 * on the resurrection service's enabled signal.
 */
using System.Collections;
using Game.Actor;
using Game.Common;
using Game.Core;
using Game.Logs;
using Game.StatusEffects;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Logger = Game.Logs.Logger;

namespace UI.Battle.Resurrection
{
    public class BonusToken : MatchCurrencyStateDependentHudProvider
    {
        [SerializeField] private Text _killStreakSize;
        [SerializeField] private Animator _animator;

        /// <summary>
        /// Handle of the pending blink timer, or null when none is scheduled.
        /// </summary>
        private Coroutine _coroutine;
        private IStatusEffectManager _actorStatusEffectManager;
        private IActor _actor;
        private int _killstreak;
        /// <summary>
        /// Last seen state of the MultiKill effect, so only changes are acted on.
        /// </summary>
        private bool _isKillStreakEffectActive;

        protected override bool IsEnabledInThisMatch { get { return MatchContext.ResurrectionService.IsEnabled && MatchContext.ResurrectionService.CanResurrectForTokens(); } }
        
        private const string HideTriggerName = "Hide";
        private const string KillStreakTriggerName = "OnKillStreak";
        private const string BlinkParamName = "Blinking";
        /// <summary>
        /// Seconds before the streak effect ends at which blinking starts.
        /// </summary>
        [SerializeField] private int _blinkAnimationDuration = 7;

        protected override void Start()
        {
            if (!IsEnabledInThisMatch)
            {
                // The listener registration is disposed together with this component.
                MatchContext.ResurrectionService.OnResurrectionServiceEnabled.MapListener(Init).DisposeWith(this);
                gameObject.SetActive(false);
                return;
            }

            Init();
        }

        private void Init()
        {
            // Checked again, because the enabled signal can arrive while resurrecting for tokens
            // is still not allowed.
            if (!IsEnabledInThisMatch) return;

            // The base Start subscribes to state mail, so mail handling begins only once the
            // feature is enabled.
            base.Start();

            MatchContext.MultiKillService.OnMultiKillHappened += OnKillStreak;
            PlayerActor.InstanceChangedEvent += OnActorChanged;
            SubscribeToActor(PlayerActor.instance);
            // Needed on the deferred path, where Start deactivated the object.
            gameObject.SetActive(true);
        }

        private void OnActorChanged(IActor actor)
        {
            UnsubscribeFromActor();
            SubscribeToActor(actor);
            // With no actor there is no status effect left to end the streak, so it is cleared
            // here.
            if (actor == null) ResetKillStreak();
        }

        private void OnKillStreak(IActor actor, short killStreak, short tokenCount)
        {
            if (actor != PlayerActor.instance) return;
            _killstreak = killStreak;
            SetKillStreak();
        }

        private void SubscribeToActor(IActor actor)
        {
            var actorWithStatuses = actor as IHas<IStatusEffectManager>;
            if (actorWithStatuses != null)
            {
                _actorStatusEffectManager = actorWithStatuses.iface;
                _actorStatusEffectManager.StatusEffectsListChanged += OnActorStatusEffectsChanged;
                // Called once so the cached effect state matches the new actor right away.
                OnActorStatusEffectsChanged();
            }
        }

        private void UnsubscribeFromActor()
        {
            if (_actorStatusEffectManager != null)
            {
                _actorStatusEffectManager.StatusEffectsListChanged -= OnActorStatusEffectsChanged;
                _actorStatusEffectManager = null;
            }
        }

        private void OnActorStatusEffectsChanged()
        {
            var killstreakEffect = _actorStatusEffectManager.IsActive(StatusEffectsEnum.MultiKill);
            // Example: the effect was active and is still active → nothing happens. It turns off →
            // the streak is cleared.
            if (_isKillStreakEffectActive == killstreakEffect) return;
            _isKillStreakEffectActive = killstreakEffect;
            if (!_isKillStreakEffectActive)
            {
                ResetKillStreak();
            }
        }

        private void ResetKillStreak()
        {
            _killstreak = 0;
            _animator.SetTrigger(HideTriggerName);
            _coroutine.May(StopCoroutine);
            // Drops a pending streak trigger, so it cannot show the token again after the hide.
            _animator.ResetTrigger(KillStreakTriggerName);
            _animator.SetBool(BlinkParamName, false);
        }

        protected override void OnDestroy()
        {
            UnsubscribeFromActor();
            if (MatchContext.MultiKillService != null)
            {
                MatchContext.MultiKillService.OnMultiKillHappened -= OnKillStreak;
            }
            _coroutine.May(StopCoroutine);
            PlayerActor.InstanceChangedEvent -= OnActorChanged;
            base.OnDestroy();
        }

        protected virtual void CheckState(MatchSpawnPanelState panelState, MatchActorState actorState)
        {
            _currentPanelState = panelState;
            _currentActorState = actorState;
        }

        private void SetKillStreak()
        {
            _animator.SetBool(BlinkParamName, false);
            // Drops a pending hide trigger, so it cannot override the new streak display.
            _animator.ResetTrigger(HideTriggerName);
            _animator.SetTrigger(KillStreakTriggerName);
            // Max keeps the display at X1 or more, even for a streak of 0.
            _killStreakSize.text = string.Format("X{0}", Mathf.Max(1, _killstreak));
            _coroutine.May(StopCoroutine);
            _coroutine = null;

            if (Game.Core.ApplicationContext.IsDeveloperMode)
            {
                Logger.Instance.Log(LogLevel.Info, string.Format("Gui.IndicatorManager::SetKillStreak {0}", _killstreak));
            }

            SetupAnimationCoroutine();
        }

        private void SetupAnimationCoroutine()
        {
            var multiKillStatus = _actorStatusEffectManager.GetEffectByType(StatusEffectsEnum.MultiKill);
            var killStreakEndedAt = multiKillStatus != null ? multiKillStatus.ActiveTo : 0u;

            // Network time is cut to whole seconds. Example: effect ends at 130, network time
            // 100.7, duration 7 → blinking starts after 23 seconds. With no effect the end time is
            // 0, the result is negative, and no blink is scheduled.
            float time = killStreakEndedAt - (int)PhotonNetwork.time - _blinkAnimationDuration;

            if (time <= 0) return;

            _coroutine = StartCoroutine(AnimationCoroutine(time));
        }

        IEnumerator AnimationCoroutine(float time)
        {
            yield return new WaitForSeconds(time);
            _animator.SetBool(BlinkParamName, true);
        }
    }
}
