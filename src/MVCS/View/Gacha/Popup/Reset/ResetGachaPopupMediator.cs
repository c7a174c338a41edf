/*
 * Wires the reset popup to the wallet and the lucky happening for one injected container. It shows
 * the container's reset price. On a reset click it checks funds, switches the view to waiting and
 * asks the happening to reset the container.
 */
namespace MVCS.View.Gacha.Popup.Reset
{
	using MVCS.Model;
	using MVCS.Services.Happenings;
	using MVCS.Services.Happenings.Containers;
	using MVCS.Services.Player;
	using Solvovel.App.MVCS.Mediation;
	using Solvovel.App.Utils.DisposableManagement;
	using Solvovel.App.Utils.Extensions;
	using RSG;
	using BattleMechs.Client.Message.Gacha;
	using UnityEngine;
	using Zenject;

	public class ResetGachaPopupMediator : IMediator
	{
		[Inject]
		private ResetGachaPopup _view;

		[Inject(Id = LuckyHappeningKeys.LuckyContainer)]
		private GachaContainerSettings _container;

		[Inject]
		private IWalletService _wallet;

		[Inject]
		private LuckyHappening _happening;

		public void OnRegister()
		{
			_view.OnReset.MapListener(ResetHandler).DisposeWith(_view);
			_view.OnClose.MapListener(_view.Close).DisposeWith(_view);

			_view.SetPrice(_container.ResetPrice);
		}

		private void ResetHandler()
		{
			// Both the success and the rejection handler close the view, so a failed funds check
			// or a failed reset also dismisses the popup. The reset promise is cancelled together
			// with the view.
			_wallet.CheckEnoughMoney(_container.ResetPrice, true)
				.Then(() => _view.StartWaiting())
				.Then(()=>_happening.ResetContainer(_container.Id).CancelWith(_view))
				.Done(x =>
				{
					_view.Close();
				}, ex =>
				{
					_view.Close();
				});
		}

		public void OnRemove()
		{
			DisposeSyntax.DisposeBy(_view);
		}
	}
}
