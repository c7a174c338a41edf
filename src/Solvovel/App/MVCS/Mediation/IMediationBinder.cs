namespace Solvovel.App.MVCS.Mediation
{
	/// <summary>
	/// Pairs view types with mediator types and creates a mediator for each view added.
	/// </summary>
	public interface IMediationBinder
	{
		void Bind<TView, TMediator>()
			where TView : IView
			where TMediator : IMediator;

		void OnAdded(IView view);

		void OnRemoved(IView view);
	}
}
