/*
 * Mediates the new-lottery popup. On registration it finds the active lottery happening and picks
 * the gacha container whose id equals the injected lottery id. It hands that container to the
 * view, or logs an error and closes the popup when none matches. Clicking the view's button closes
 * the popup and dispatches a show signal carrying the happening id and container id, so both
 * fields must be set in OnRegister before any click.
 */
namespace MVCS.View.Gacha.LotteryStartPopup
{
	using MVCS.Controller;
	using MVCS.Model;
	using MVCS.Services.Happenings;
	using MVCS.Services.Happenings.Containers;
	using System;
	using Solvovel.App.MVCS.Mediation;
	using Solvovel.App.Utils.DisposableManagement;
	using Solvovel.App.Utils.Extensions;
	using BattleMechs.Client.Message.Gacha;
	using UnityEngine;
	using Zenject;

	public class LotteryStartPopupMediator : IMediator
	{
		[Inject]
		private LotteryStartPopup _view;

		[Inject]
		private IHappeningService _happenings;

		/// <summary>
		/// Container id looked up by equality among the happening's gacha containers.
		/// </summary>
		[Inject(Id = LuckyHappeningKeys.NewLottery)]
		private string _lotteryId;

		[Inject]
		private ShowLotteryGachaSignal _showGachaSignal;

		private string _happeningId;
		private GachaContainerSettings _gachaContainer;

		public void OnRegister()
		{
			_view.OnSetButtonClick.MapListener(SetButtonClickHandler).DisposeWith(_view);
			var luckyHappening = _happenings.GetActiveHappeningByPreset<LuckyHappening>(HappeningPreset.Type.Lottery);

			_happeningId = luckyHappening.Settings.Id;
			_gachaContainer = luckyHappening.GachaContainers.Find(x => x.Id == _lotteryId);
			_gachaContainer.May(_view.SetData);

			if (_gachaContainer == null)
			{
				Debug.LogError("Undefined new lottery container with id: " + _lotteryId);
				_view.Close();
			}
		}

		public void OnRemove()
		{
			DisposeSyntax.DisposeBy(_view);
		}

		private void SetButtonClickHandler()
		{
			_view.Close();
			_showGachaSignal.Dispatch(new LotteryContainerQualifiedId(_happeningId, _gachaContainer.Id));
		}
	}
}
