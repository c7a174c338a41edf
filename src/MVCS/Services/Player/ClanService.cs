/*
 * Wraps MenuContext.ClanController. Membership and clan info are read live from it, and clan
 * creation is passed straight through. Its OnMyClanUpdated event is relayed as the OnClanUpdated
 * signal. Initialize subscribes, and Dispose unsubscribes unless the controller is already gone.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Clans;
using Game.Core;
using strange.extensions.signal.impl;
using Zenject;

namespace MVCS.Services.Player
{
	public class ClanService : IClanService, IInitializable, IDisposable
	{
		public readonly Signal<bool> OnClanUpdated = new Signal<bool>();

		public bool IsClanMember
		{
			get { return MenuContext.ClanController.IsClanMember; }
		}

		public MyClan GetClanInfo
		{
			get { return MenuContext.ClanController.MyClanInstance; }
		}

		public void Initialize()
		{
			MenuContext.ClanController.OnMyClanUpdated += OnMyClanUpdated;
		}

		public void Dispose()
		{
			if (MenuContext.ClanController != null)
			{
				MenuContext.ClanController.OnMyClanUpdated -= OnMyClanUpdated;
			}
		}

		public Holder CreateClan(CreateClanCommand createClanProperties, Action onSuccess, ErrorCallback onError)
		{
			return MenuContext.ClanController.CreateClan(createClanProperties, onSuccess, onError);
		}

		/// <summary>
		/// Only the membership flag is relayed; redrawScreen is not passed on.
		/// </summary>
		private void OnMyClanUpdated(bool isClanMember, bool redrawScreen)
		{
			OnClanUpdated.Dispatch(isClanMember);
		}
		
	}
}
