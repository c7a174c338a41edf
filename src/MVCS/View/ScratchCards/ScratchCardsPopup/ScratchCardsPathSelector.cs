/*
 * Holds, as a serialized asset, a list of store and popup-path pairs. It returns the popup path
 * whose store equals the store the game is currently running for.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using UnityEngine;

namespace MVCS.View.ScratchCards.ScratchCardsPopup
{
	public class ScratchCardsPathSelector : ScriptableObject
	{
		#region StorePopupPathPairs

		[SerializeField]
		private StorePopupPathPair[] _storePopupPathPairs;

		#endregion

		#region Public

		public string GetPopupPathForCurrentPlatform()
		{
			// The first matching pair wins and null entries are skipped; with no match the result
			// is null, which callers must handle.
			foreach(var pair in _storePopupPathPairs)
				if(pair != null && pair.Store == AbstractResource.Store)
					return pair.PopupPath;

			return null;
		}

		#endregion

		#region Private

		[System.Serializable]
		private class StorePopupPathPair
		{
			public Store Store;
			public string PopupPath;
		}

		#endregion
	}
}
