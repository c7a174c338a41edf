/*
 * Bridges the example view and its signals: a click on the view dispatches AskWhatsUp, and each
 * SmthingHappend message is shown on the view.
 */
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Zenject;

namespace Solvovel.MVCS.Example
{
	public class MvcsExampleMediator : IMediator
	{
		[Inject]
		private MvcsExampleView _view;

		[Inject]
		private MvcsExampleSmthingHappendSignal _onSmthingHappend;

		[Inject]
		private MvcsExampleAskWhatsUpSignal _askWhatsUpSignal;

		/// <summary>
		/// Holds every MapListener result from OnRegister; OnRemove disposes them in one call.
		/// </summary>
		private DisposableCollection _disposables = new DisposableCollection();

		public void OnRegister()
		{
			_disposables += _onSmthingHappend.MapListener<string>(SmthHappendHandler);
			_disposables += _view.OnAskWhatsupClicked.MapListener(AskHandler);
		}

		private void AskHandler()
		{
			_askWhatsUpSignal.Dispatch();
		}

		private void SmthHappendHandler(string whatHappend)
		{
			_view.ShowWhatHappends(whatHappend);
		}

		public void OnRemove()
		{
			_disposables.Dispose();
		}
	}
}
