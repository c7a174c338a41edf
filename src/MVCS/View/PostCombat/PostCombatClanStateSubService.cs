/*
 * Tracks whether the player's clan data has loaded, failed or is still pending, and derives
 * membership and join eligibility from that. UpdateDetails keeps the request holder until Release
 * frees it, and both success and failure set Failed before running the same callback.
 */
using BattleMechs.Client.Message;
using Game.Core;
using Scripts.Utils;

namespace MVCS.View.PostCombat
{
	public class PostCombatClanStateSubService
	{
		Holder _clansDetailsHolder;

		public bool IsClansInited
		{
			get { return MenuContext.ClanController.IsInited; }
		}

		public bool Loading
		{
			get { return !IsClansInited && !Failed; }
		}

		public bool Failed
		{
			get;
			private set;
		}

		public bool CanBecomeMember
		{
			// False while loading or after a failure; otherwise it also needs the player's level
			// to reach the clan settings minimum.
			get { return IsClansInited && !Failed && !IsMember && Player.level >= ClanController.ClanSettings.MinClanParticipantLevel; }
		}

		public bool IsMember
		{
			get { return !Failed && IsClansInited && MenuContext.ClanController.IsClanMember; }
		}

		public void UpdateDetails(System.Action callback)
		{
			_clansDetailsHolder = MenuContext.ClanController.UpdateMyClanDetails(() =>
			{
				Failed = false;
				callback.SafeInvoke();
			}, (status, code, message) =>
			{
				Failed = true;
				callback.SafeInvoke();
			}
			);
		}

		public void Release()
		{
			Holder.SafeRelease(ref _clansDetailsHolder);
		}
	}
}
