/*
 * Shop row for one buff. Setup switches between the active and inactive panels and between buy and
 * prolong buttons based on the buff's state. It fills prices, bonuses, duration, tint and icon,
 * then restarts a countdown that ticks once per second. The countdown stops on disable and starts
 * again on enable if none is held. The buy button asks the buff shop service to activate the buff
 * by id and turns off all four buttons until the next Setup turns them back on.
 */
using System;
using System.Collections;
using BattleMechs.Client.Message.Buff;
using Game.Core;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using WWR.UI.Components;

namespace GameUI
{
    public class BuffListElement : MonoBehaviour
    {
        [SerializeField]
        private GameObject _inactivePanel;

        [SerializeField]
        private GameObject _activePanel;

        [SerializeField]
        private Button _buyActiveButton;

        [SerializeField]
        private Button _prolongateActiveButton;

        [SerializeField]
        private Button _buyInactiveButton;

        [SerializeField]
        private Button _prolongateInactiveButton;

        [SerializeField]
        private Text[] _prices;

        [SerializeField]
        private Text _duration;

        [SerializeField]
        private GameObject _personalPanel;

        [SerializeField]
        private Text _personalPercentage;

        [SerializeField]
        private GameObject _clanPanel;

        [SerializeField]
        private Text _clanPercentage;

        [SerializeField]
        private Text _timer;

        [SerializeField]
        private GameObject _stored;

        [SerializeField]
        private Text _storedCount;

        [SerializeField]
        private Slider _timeProgress;

        [SerializeField]
        private GameObject _icon;

        [SerializeField]
        private TintSwitcher _bg;

        [SerializeField]
        private Button _iconButton;

        private BuffInfo _buff;

        private Coroutine _timerCoroutine;

        /// <summary>
        /// Exposes the icon button's click event, so owners can add listeners.
        /// </summary>
        public Button.ButtonClickedEvent OnClick
        {
            get
            {
                return this._iconButton.onClick;
            }
        }

        public void Setup(BuffInfo buff)
        {
            this.SetInteractable(true);
            this._buff = buff;
            this._activePanel.TrySetActive(this._buff.IsActive());
            this._prolongateActiveButton.TrySetActive(this._buff.IsStored());
            // Buy buttons appear only when nothing is stored and ShowInShop is set; prolong
            // buttons appear when something is stored.
            this._buyActiveButton.TrySetActive(!this._buff.IsStored() && this._buff.ShowInShop);
            this._inactivePanel.TrySetActive(!this._buff.IsActive());
            this._buyInactiveButton.TrySetActive(!this._buff.IsStored() && this._buff.ShowInShop);
            this._prolongateInactiveButton.TrySetActive(this._buff.IsStored());
            this._stored.TrySetActive(this._buff.IsStored());
            this._storedCount.TrySetText(this._buff.GetStoredCount().ToString());
            Text[] textArray = this._prices;
            for (int i = 0; i < textArray.Length; i++)
            {
                // Every price text shows the first price's value, so Prices needs at least one
                // entry.
                textArray[i].TrySetText(this._buff.Prices[0].value.ToString());
            }
            // Only the size of the bonus is shown, e.g. -15 shows as "15%"; a zero bonus hides its
            // panel.
            this._personalPercentage.TrySetText(string.Format("{0}%", Math.Abs(this._buff.Percentage)));
            this._personalPanel.TrySetActive(this._buff.Percentage != 0);
            this._clanPercentage.TrySetText(string.Format("{0}%", Math.Abs(this._buff.ClanPercentage)));
            this._clanPanel.TrySetActive(this._buff.ClanPercentage != 0);
            // Duration is in milliseconds, and integer division makes seconds, e.g. 90500 gives
            // 90.
            this._duration.TrySetText(UIUtils.GetPromoStringForSeconds((long)(this._buff.Duration / (long)1000)));
            this._bg.SetTint(this._buff.Type, null);
            ChangeIconById.Change(this._buff.GetIconId(), this._icon);
            // Only one countdown runs at a time; an earlier one, running or ended, is replaced by
            // one for the new _buff.
            if (this._timerCoroutine != null)
            {
                base.StopCoroutine(this._timerCoroutine);
            }
            this._timerCoroutine = base.StartCoroutine(this.TimerCoroutine());
        }

        private void OnDisable()
        {
            if (this._timerCoroutine != null)
            {
                base.StopCoroutine(this._timerCoroutine);
                // Clearing the handle lets OnEnable start a fresh countdown.
                this._timerCoroutine = null;
            }
        }

        private void OnEnable()
        {
            // If enabled before any Setup, the started coroutine ends at once because _buff is
            // null; Setup replaces it in any case.
            if (this._timerCoroutine == null)
            {
                this._timerCoroutine = base.StartCoroutine(this.TimerCoroutine());
            }
        }

        public void OnBuyButtonClick()
        {
            MenuContext.BuffShopService.Activate(this._buff.Id);
            this.SetInteractable(false);
        }

        private void SetInteractable(bool isInteractable)
        {
            this._buyInactiveButton.interactable = isInteractable;
            this._buyActiveButton.interactable = isInteractable;
            this._prolongateActiveButton.interactable = isInteractable;
            this._prolongateInactiveButton.interactable = isInteractable;
        }

        private IEnumerator TimerCoroutine()
        {
            if (this._buff == null)
            {
                yield break;
            }
            long time = this._buff.GetElapsedTimeInSeconds();
            // Loops while GetElapsedTimeInSeconds is above zero, reading it again after each wait.
            // When the loop ends, the text and slider keep their last values.
            while (time > (long)0)
            {
                string timerText = UIUtils.GetStringForSeconds((float)time);
                this._timer.TrySetText(timerText);
                // The slider is this value over the duration in seconds, e.g. 30 of 120 seconds
                // gives 0.25.
                this._timeProgress.value = (float)time / (float)(this._buff.Duration / (long)1000);
                // WaitForSeconds runs on scaled time, so the ticks slow down or pause with
                // Time.timeScale.
                yield return new WaitForSeconds(1f);
                time = this._buff.GetElapsedTimeInSeconds();
            }
        }
    }
}
