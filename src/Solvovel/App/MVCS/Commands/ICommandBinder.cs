using strange.extensions.signal.impl;

namespace Solvovel.App.MVCS.Commands
{
	/// <summary>
	/// Binds a signal type to a command type: each dispatch runs a new command with the signal's
	/// values injected.
	/// </summary>
	public interface ICommandBinder
	{
		void Bind<TSignalType, TCommandType>()
			where TSignalType : BaseSignal
			where TCommandType : ICommand;
	}
}
