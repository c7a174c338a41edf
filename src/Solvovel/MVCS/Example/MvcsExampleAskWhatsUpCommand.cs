/*
 * Command that asks the example model for its next message.
 */
using Solvovel.App.MVCS.Commands;
using Zenject;

namespace Solvovel.MVCS.Example
{
	public class MvcsExampleAskWhatsUpCommand : ICommand
	{
		[Inject]
		private MvcsExampleWhatHappendModel _model;

		public void Execute()
		{
			_model.WhatsUp();
		}
	}
}
