/*
 * Unity view for the battle menu. It creates and initializes its own presenter in Awake, turns UI
 * callbacks into events for the presenter, and exposes the sensitivity slider and change-mech
 * controls. While shown, a coroutine asks the presenter every half second of real time whether a
 * spawn is allowed, then updates the button and countdown text. Hide stops that coroutine and
 * forgets it. Deactivation pauses it, and OnEnable resumes the stored enumerator.
 */
using System;
using System.Collections;
using Game.Actor;
using Game.Localization;
using Game.Match;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class BattleMenuView : BattleView, IBattleMenuView
    {
        private const int CheckSpawnAvailableFrequency = 2;

        [SerializeField] private Slider _sensivity;
        [SerializeField] private Button _changeMechButton;
        [SerializeField] private Text _changeMechTimer;
        [SerializeField] private Text _leaveBattleTip;
        private const string BattleLeaveTipTag = "combat/menu/leave_battle_tip";
        private const string BattleLeaveDuelTipTag = "combat/leave_battle/info/duel";

        /// <summary>
        /// Created in Awake with this view, so each view has its own presenter.
        /// </summary>
        private IBattleMenuPresenter _presenter;
        /// <summary>
        /// Non-null only between Show and Hide. OnEnable uses it to tell whether polling should
        /// resume.
        /// </summary>
        private IEnumerator _checkSpawnAvailableRoutine;

        public event EventHandler OnChangeMechClickEvent;
        public event EventHandler OnLeaveClickEvent;
        public event EventHandler OnCloseClickEvent;
        public event EventHandler OnSensivityValueChangeEvent;

        private void Awake()
        {
            _presenter = new BattleMenuPresenter(this);
            // Init subscribes to the events below and ends by calling Hide, so the view starts
            // hidden.
            _presenter.Init();
        }

        private void OnEnable()
        {
            // A view in the background is deactivated, which stops the polling; it goes on once
            // the view is back in front.
            if (_checkSpawnAvailableRoutine != null) StartCoroutine(_checkSpawnAvailableRoutine);
        }

        #region IBattleView

        public override void Show()
        {
            base.Show();
            // A fresh enumerator on each show, so polling begins with an immediate update from the
            // loop top.
            _checkSpawnAvailableRoutine = ChangeMechTimer();
            StartCoroutine(_checkSpawnAvailableRoutine);
        }

        public override void Hide()
        {
            base.Hide();
            if (_checkSpawnAvailableRoutine == null) return;
            StopCoroutine(_checkSpawnAvailableRoutine);
            // Cleared so that a later OnEnable does not restart polling for a hidden menu.
            _checkSpawnAvailableRoutine = null;
        }

        private IEnumerator ChangeMechTimer()
        {
            while (true)
            {
                UpdateChangeMechButton();
                // A real-time wait keeps the countdown ticking even when the time scale is changed
                // or zero.
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }

        #endregion

        #region IBattleMenuView

        public float Sensivity
        {
            get { return _sensivity.value; }
            set { _sensivity.value = value; }
        }

        public float MinSensivity
        {
            set { _sensivity.minValue = value; }
        }

        public float MaxSensivity
        {
            set { _sensivity.maxValue = value; }
        }

        public void OnChangeMechButtonClick()
        {
            if (OnChangeMechClickEvent != null)
            {
                OnChangeMechClickEvent(this, EventArgs.Empty);
            }
        }

        public void OnLeaveButtonClick()
        {
            if (OnLeaveClickEvent != null)
            {
                OnLeaveClickEvent(this, EventArgs.Empty);
            }
        }

        public void OnCloseButtonClick()
        {
            if (OnCloseClickEvent != null)
            {
                OnCloseClickEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The slider's value argument is unused, because the presenter reads Sensivity itself.
        /// </summary>
        public void OnSensivitySliderChange(float value)
        {
            if (OnSensivityValueChangeEvent != null)
            {
                OnSensivityValueChangeEvent(this, EventArgs.Empty);
            }
        }

        public void ChangeBattleLeaveTip()
        {
            var isDuel = Match.instance.MmType == MatchMakingType.Duel;
            var tag = isDuel ? BattleLeaveDuelTipTag : BattleLeaveTipTag;
            _leaveBattleTip.text = Localization.GetText(tag, false);
        }

        public void UpdateChangeMechButton()
        {
            // Example: spawn not allowed and TimeToSpawnAvailable 12 → button disabled, timer
            // shown with the formatted time. Spawn blocked for another reason with time 0 → button
            // disabled, timer hidden. Spawn allowed → button enabled, timer hidden.
            var isAvailable = _presenter.IsSpawnAvailable;
            _changeMechButton.interactable = isAvailable;
            if (isAvailable)
            {
                _changeMechTimer.gameObject.SetActive(false);
            }
            else
            {
                var timeToAvailable = _presenter.TimeToSpawnAvailable;
                if (timeToAvailable > 0)
                {
                    _changeMechTimer.gameObject.SetActive(true);
                    _changeMechTimer.text = UIUtils.GetStringForSeconds(timeToAvailable);
                }
                else
                {
                    _changeMechTimer.gameObject.SetActive(false);
                }
            }
        }

        #endregion
    }
}
