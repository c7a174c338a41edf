/*
 * Base class for league scoreboard rows. Each subclass's Setup stores the row's entry in _score,
 * and OnClick opens a profile popup built from that entry.
 */
using BattleMechs.Client.Api.V1.Leagues;
using Game.Core;
using UnityEngine;

namespace GameUI
{
	public abstract class LeagueBaseListElement : MonoBehaviour
	{
		protected ScoreboardEntry _score;
		private const string LeagueClanSource = "League";

		public abstract void Setup(int position, ScoreboardEntry score);

		public void OnClick()
		{
			var profileWrapper = new ClanPlayerProfileWrapper(_score);
			var playerId = _score.Player.Id;

			if (MenuContext.ClanController.IsClanMember && 
				MenuContext.ClanController.MyClanInstance.IsPlayerClanMember(playerId))
			{
				// When the row's player is in the viewer's clan, the clan's own member record
				// replaces the wrapper built from the scoreboard, and the row's score is assigned
				// onto it.
				profileWrapper = MenuContext.ClanController.MyClanInstance.GetClanMemberById(playerId);
				profileWrapper.Score = _score;
			}

			ClanPlayerBasePopup.Create(profileWrapper, LeagueClanSource);
		}
	}
}
