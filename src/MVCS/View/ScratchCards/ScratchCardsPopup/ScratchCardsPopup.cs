/*
 * Loads the path selector asset, instantiates the scratch-card popup prefab for the current store,
 * and exposes two signals. A mediator turns these signals into service calls.
 */
using GameUI;
using strange.extensions.signal.impl;
using UnityEngine;

namespace MVCS.View.ScratchCards.ScratchCardsPopup
{
	public class ScratchCardsPopup : WindowView
	{
		#region events

		public Signal OnShowDetails = new Signal();
		public Signal OnShowStores = new Signal();

		#endregion

		#region ScratchCardsPopup

		private const string ScratchCardsPathSelectorPath = @"UI/Popups/ScratchCards/ScratchCardsPathSelector";

		/// <summary>
		/// Returns null instead of throwing at each failure step: missing selector asset, no path
		/// for this store, or failed instantiation. Callers must check the result before use.
		/// </summary>
		public static ScratchCardsPopup Create()
		{
			var selector = Resources.Load<ScratchCardsPathSelector>(ScratchCardsPathSelectorPath);
			if(selector == null)
				return null;

			var popupPath = selector.GetPopupPathForCurrentPlatform(); 
			if(string.IsNullOrEmpty(popupPath))
				return null;

			var item = UIUtils.InstantinateElement(popupPath);
			return item == null ? null : item.GetComponent<ScratchCardsPopup>();
		}

		public void ShowDetails()
		{
			OnShowDetails.Dispatch();
		}

		public void ShowStores()
		{
			OnShowStores.Dispatch();
		}

		#endregion
	}
}
