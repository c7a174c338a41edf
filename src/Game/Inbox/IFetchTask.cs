/*
 * Fetch task that can be launched or cancelled and exposes the resulting diff.
 */
namespace Game.Inbox
{
	public interface IFetchTask
	{
		Diff Diff { get; }
		void Launch();
		void Cancel();
	}
}
