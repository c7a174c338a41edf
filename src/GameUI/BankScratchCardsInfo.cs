using Game.Core;
using UnityEngine;

namespace GameUI
{
	/// <summary>
	/// Scratch-card info panel that stays active after Awake only if purchases are supported and
	/// the service allows the info. ShowMore opens the scratch-card popup through a signal.
	/// </summary>
	public class BankScratchCardsInfo : MonoBehaviour
	{
		public void ShowMore()
		{
			MenuContext.ShowScratchCardsPopupSignal.Dispatch();
		}

		private void Awake()
		{
			bool moneyUnsupported = !ApplicationContext.MoneyController.IsSupported();
			base.gameObject.SetActive(!moneyUnsupported && MenuContext.ScratchCardsService.ShowScratchCardsInfo);
		}
	}
}
