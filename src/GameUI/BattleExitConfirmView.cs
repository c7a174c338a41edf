/*
 * Battle view for the exit confirmation that turns its button clicks into OnCancelClickEvent and
 * OnOkClickEvent and builds its own BattleExitConfirmPresenter in Awake. That presenter wires
 * those events and registers the view. The back action is treated as cancel. ChangeBattleLeaveInfo
 * uses the duel-specific localization key when the current match's matchmaking type is Duel,
 * otherwise the general key.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class BattleExitConfirmView : BattleView, IBattleConfirmationView
    {
        [SerializeField]
        private Text _leaveBattleInfo;

        private IBattlePresenter _presenter;

        private const string LeaveBattleInfoTag = "combat/leave_battle/info";
        private const string LeaveBattleInfoDuelTag = "combat/leave_battle/info/duel";

        public event EventHandler OnCancelClickEvent;
        public event EventHandler OnOkClickEvent;

        private void Awake()
        {
            _presenter = new BattleExitConfirmPresenter(this);
            _presenter.Init();
        }

        public void OnCancelButtonClick()
        {
            if (OnCancelClickEvent != null)
            {
                OnCancelClickEvent(this, EventArgs.Empty);
            }
        }

        public void OnOkButtonClick()
        {
            if (OnOkClickEvent != null)
            {
                OnOkClickEvent(this, EventArgs.Empty);
            }
        }

        public override void HandleBackClick()
        {
            OnCancelButtonClick();
        }

        public void ChangeBattleLeaveInfo()
        {
            // Needs a current match, since Match.instance is read directly. The presenter's Showed
            // handler is what calls this method.
            var tag = global::Game.Match.Match.instance.MmType == global::Game.Match.MatchMakingType.Duel ? LeaveBattleInfoDuelTag : LeaveBattleInfoTag;
            _leaveBattleInfo.text = global::Game.Localization.Localization.GetText(tag, false);
        }
    }
}
