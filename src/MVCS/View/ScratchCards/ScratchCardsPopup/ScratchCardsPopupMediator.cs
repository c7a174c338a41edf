/*
 * Connects the scratch-card popup to the scratch-card service. While registered, each of the
 * view's two signals opens the matching link through the service.
 */
using MVCS.Services.ScratchCards;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Zenject;

namespace MVCS.View.ScratchCards.ScratchCardsPopup
{
	public class ScratchCardsPopupMediator : IMediator
	{
		[Inject]
		private ScratchCardsPopup _view;
		[Inject]
		private IScratchCardsService _scratchCardsService;

		public void OnRegister()
		{
			// Both subscriptions are tied to the view, so the DisposeBy call in OnRemove removes
			// them and stops further service calls.
			_view.OnShowDetails.MapListener(ShowDetails).DisposeWith(_view);
			_view.OnShowStores.MapListener(ShowStores).DisposeWith(_view);
		}

		public void OnRemove()
		{
			_view.DisposeBy();
		}

		private void ShowDetails()
		{
			_scratchCardsService.OpenScratchCardsLinkDescription();
		}

		private void ShowStores()
		{
			_scratchCardsService.OpenScratchCardsLink();
		}
	}
}
