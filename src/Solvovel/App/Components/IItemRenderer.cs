namespace Solvovel.App.Components
{
	/// <summary>
	/// Renders one data value.
	/// </summary>
	public interface IItemRenderer<TData>
	{
		void SetData(TData data);
	}
}
