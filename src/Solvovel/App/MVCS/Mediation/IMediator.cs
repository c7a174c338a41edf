namespace Solvovel.App.MVCS.Mediation
{
	/// <summary>
	/// Mediator created by the mediation binder for one view: OnRegister when the view is added,
	/// OnRemove when it is removed.
	/// </summary>
	public interface IMediator
	{
		void OnRegister();

		void OnRemove();
	}
}
