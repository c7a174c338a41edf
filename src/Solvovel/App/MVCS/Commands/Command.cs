/*
 * Base type for the commands SignalCommandBinder runs; subclasses put their work in Execute.
 */
using Zenject;

namespace Solvovel.App.MVCS.Commands
{
	public abstract class Command : ICommand
	{
		[Inject] protected ICommandBinder _commandBinder { get; set; }

		protected Command()
		{}

		public abstract void Execute();
	}
}
