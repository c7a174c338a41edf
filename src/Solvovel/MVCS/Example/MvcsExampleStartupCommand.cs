/*
 * Creates the example dialog from its prefab and places it under the UI root.
 */
using Solvovel.App.MVCS.Commands;
using UnityEngine;
using Zenject;

namespace Solvovel.MVCS.Example
{
	public class MvcsExampleStartUpCommand : ICommand
	{
		[Inject(Id = MvcsExampleUIParts.UiRoot)]
		private Transform _uiRoot;

		[Inject(Id = MvcsExampleUIParts.Dialog)]
		private GameObject _dialogPrefab;

		public void Execute()
		{
			GameObject dialog = Object.Instantiate(_dialogPrefab);
			// worldPositionStays false keeps the prefab's local layout relative to the new parent.
			dialog.transform.SetParent(_uiRoot, worldPositionStays: false);
		}
	}
}
