namespace Solvovel.App.MVCS.Commands
{
	/// <summary>
	/// A command run once each time its bound signal dispatches.
	/// </summary>
	public interface ICommand
	{
		void Execute();
	}
}
