/*
 * Drives the exit-battle confirmation view. Init subscribes to its cancel, OK and shown events,
 * registers it with the battle views navigator and starts it hidden. Cancel only hides the view,
 * and OK asks the current match, if there is one, to leave to "Menu" with reason leave_gameplayui.
 * When the view is shown, the presenter refreshes the localized leave text before calling
 * DidEnterForeground.
 */
using System;
using Game.Core;
using Game.Match;

namespace GameUI
{
    public class BattleExitConfirmPresenter : IBattlePresenter
    {
        private readonly IBattleConfirmationView _view;

        public BattleExitConfirmPresenter(IBattleConfirmationView view)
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

        private  void CancelClicked(object sender, EventArgs e)
        {
            _view.Hide();
        }

        private  void OkClicked(object sender, EventArgs e)
        {
			if (global::Game.Match.Match.instance != null) {
				global::Game.Match.Match.instance.LeaveMatch ("Menu", -1, LeaveMatchReason.leave_gameplayui);
			}
        }

        private void Showed(object sender, EventArgs e)
        {
            _view.ChangeBattleLeaveInfo();
            _view.DidEnterForeground();
        }
    }
}
