namespace Solvovel.App.MVCS.Mediation
{
	/// <summary>
	/// A view that the mediation binder pairs with its bound mediator.
	/// </summary>
	public interface IView
	{
	}
}
