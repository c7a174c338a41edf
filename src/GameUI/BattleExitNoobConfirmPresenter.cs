/*
 * Drives the noob exit-confirmation view. Init wires cancel, OK and shown events, registers the
 * view with the navigator and hides it. Cancel hides the dialog and then asks the navigator to
 * show SpectatorView. OK leaves the current match, if any, to "Menu". When the view is shown, it
 * refreshes the leave text and calls DidEnterForeground.
 */
using System;
using Game.Core;
using Game.Match;

namespace GameUI
{
	public class BattleExitNoobConfirmPresenter: IBattlePresenter
	{
		private readonly IBattleConfirmationView _view;

		public BattleExitNoobConfirmPresenter (IBattleConfirmationView view)
		{
			_view = view;
		}

		public void Init ()
		{
			_view.OnCancelClickEvent += CancelClicked;
			_view.OnOkClickEvent += OkClicked;
			_view.OnShowed += Showed;
			MatchContext.BattleViewsNavigator.Register (_view);
			_view.Hide ();
		}

		public void Terminate ()
		{
		}

		private void CancelClicked (object sender, EventArgs e)
		{
			_view.Hide ();
			MatchContext.BattleViewsNavigator.Show<SpectatorView> ();
		}

		private void OkClicked (object sender, EventArgs e)
		{
			if (global::Game.Match.Match.instance != null) {
				global::Game.Match.Match.instance.LeaveMatch ("Menu", -1, LeaveMatchReason.leave_gameplayui);
			}
		}

		private void Showed (object sender, EventArgs e)
		{
			_view.ChangeBattleLeaveInfo ();
			_view.DidEnterForeground ();
		}
	}
}
