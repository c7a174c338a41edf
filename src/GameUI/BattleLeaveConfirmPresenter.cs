/*
 * Drives the leave-battle confirmation view. Init subscribes to cancel, OK and shown, registers
 * the view with the battle views navigator and hides it. Cancel hides the view, and OK leaves the
 * current match, if one exists, to "Menu" with reason leave_gameplayui. Unlike the exit
 * presenters, its shown handler calls only DidEnterForeground and never ChangeBattleLeaveInfo.
 */
using System;
using Game.Core;
using Game.Match;

namespace GameUI
{
    public class BattleLeaveConfirmPresenter : IBattlePresenter
    {
        private readonly IBattleConfirmationView _view;

        public BattleLeaveConfirmPresenter(IBattleConfirmationView view)
        {
            _view = view;
        }

        public void Init()
        {
            _view.OnCancelClickEvent += CancelClicked;
            _view.OnOkClickEvent += OkClicked;
            _view.OnShowed += Showed;
            MatchContext.BattleViewsNavigator.Register(_view);
            _view.Hide();
        }

        public void Terminate()
        {
        }

        private void CancelClicked(object sender, EventArgs e)
        {
            _view.Hide();
        }

        private void OkClicked(object sender, EventArgs e)
        {
			if (global::Game.Match.Match.instance != null) {
				global::Game.Match.Match.instance.LeaveMatch ("Menu", -1, LeaveMatchReason.leave_gameplayui);
			}
        }

        private void Showed(object sender, EventArgs e)
        {
            _view.DidEnterForeground();
        }
    }
}
