/*
 * Wires the MVCS example scene into the Zenject container. The view is paired with its mediator,
 * two signals are bound to commands, and the model and two scene objects are bound by id. The
 * start-up signal is dispatched last.
 */
using Solvovel.App.MVCS.Installer;
using UnityEngine;
using Zenject;

namespace Solvovel.MVCS.Example
{
	public class MvcsExampleMainSceneInstaller : MvcsInstaller
	{
		[SerializeField]
		private GameObject _dialogPrefab;

		[SerializeField]
		private Transform _uiRoot;

		/// <summary>
		/// StartUp runs after all bindings because its command injects the UI root and dialog
		/// prefab bound in BindModel.
		/// </summary>
		protected override void Install()
		{
			BindView();
			BindController();
			BindModel();
			StartUp();
		}

		private void BindModel()
		{
			// AsSingle gives one model, and below one SmthingHappend signal, to every injection
			// point, so the mediator listens on the same signal the model dispatches.
			Container.Bind<MvcsExampleWhatHappendModel>().AsSingle();
			Container.Bind<Transform>().WithId(MvcsExampleUIParts.UiRoot).FromInstance(_uiRoot);
			Container.Bind<GameObject>().WithId(MvcsExampleUIParts.Dialog).FromInstance(_dialogPrefab);
		}

		private void BindController()
		{
			Container.Bind<MvcsExampleSmthingHappendSignal>().AsSingle();
			_commandBinder.Bind<MvcsExampleAskWhatsUpSignal, MvcsExampleAskWhatsUpCommand>();
			_commandBinder.Bind<MvcsExampleStartUpSignal, MvcsExampleStartUpCommand>();
		}

		private void BindView()
		{
			_mediatorBinder.Bind<MvcsExampleView, MvcsExampleMediator>();
		}

		private void StartUp()
		{
			MvcsExampleStartUpSignal mvcsExampleStartUpSignal = Container.Resolve<MvcsExampleStartUpSignal>();
			mvcsExampleStartUpSignal.Dispatch();
		}
	}
}
