/*
 * Battle view for the noob exit dialog that creates and initializes BattleExitNoobConfirmPresenter
 * in Awake and raises its button clicks as OnCancelClickEvent and OnOkClickEvent. Back acts as
 * cancel, so through the presenter it also leads to SpectatorView. ChangeBattleLeaveInfo fills the
 * text from the duel key when the current match type is Duel, else from the general key.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class BattleExitNoobConfirmView: BattleView, IBattleConfirmationView
	{
		[SerializeField]
		private Text _leaveBattleInfo;
		private IBattlePresenter _presenter;

		private const string LeaveBattleInfoTag = "combat/leave_battle/info";
		private const string LeaveBattleInfoDuelTag = "combat/leave_battle/info/duel";

		public event EventHandler OnCancelClickEvent;

		public event EventHandler OnOkClickEvent;

		private void Awake ()
		{
			_presenter = new BattleExitNoobConfirmPresenter (this);
			_presenter.Init ();
		}

		public void OnCancelButtonClick ()
		{
			if (OnCancelClickEvent != null) {
				OnCancelClickEvent (this, EventArgs.Empty);
			}
		}

		public void OnOkButtonClick ()
		{
			if (OnOkClickEvent != null) {
				OnOkClickEvent (this, EventArgs.Empty);
			}
		}

		public override void HandleBackClick ()
		{
			OnCancelButtonClick ();
		}

		public void ChangeBattleLeaveInfo ()
		{
			var tag = global::Game.Match.Match.instance.MmType == global::Game.Match.MatchMakingType.Duel ? LeaveBattleInfoDuelTag : LeaveBattleInfoTag;
			_leaveBattleInfo.text = global::Game.Localization.Localization.GetText (tag, false);
		}
	}
}
