/*
 * Connects the connection view to its model. A disconnect shows the view, and a reconnect hides
 * both the view and its button. Each timer tick writes the formatted time, expiry reveals the OK
 * button, and OK leaves the match to "Menu". Init must run before model events can reach the view.
 */
using Game.Core;
using Game.Match;
using System;

namespace GameUI
{
	public class BattleConnectionPresenter : IBattlePresenter
	{
		private readonly IBattleConnectionView _view;
		private readonly BattleConnectionModel _model;

		public BattleConnectionPresenter(IBattleConnectionView view) {
			_view = view;
			_model = new BattleConnectionModel();
		}

		public void Init() {
			_view.OnOkClickEvent += OkClicked;
			_view.OnShowed += Showed;

			_model.MatchConnectionChangedEvent += MatchConnectionChanged;
			_model.TimeChangedEvent += TimeChanged;
			_model.TimerExpiredEvent += TimerExpired;

			// The view starts registered with the battle navigator but hidden, until the model
			// first reports a disconnect.
			MatchContext.BattleViewsNavigator.Register(_view);
			_view.Hide();
		}

		public void Terminate() {
			_model.Terminate();
		}

		private void OkClicked(object sender, EventArgs e) {
			if (Game.Match.Match.instance != null) {
				Game.Match.Match.instance.LeaveMatch("Menu", -1, LeaveMatchReason.leave_gameplayui);
			}
		}

		private void Showed(object sender, EventArgs e) {
			_view.DidEnterForeground();
		}

		private void MatchConnectionChanged(bool isConnected) {
			if (!isConnected) {
				_view.Show();
			} else {
				_view.HideButton();
				_view.Hide();
			}
		}

		private void TimeChanged(float time) {
			_view.SetTime(UIUtils.GetFullStringForSeconds(time));
		}

		private void TimerExpired() {
			_view.ShowButton();
		}
	}
}
