namespace Solvovel.App.Components
{
	/// <summary>
	/// Something that can be shown or hidden.
	/// </summary>
	public interface IChangeVisible
	{
		void SetVisible(bool isVisible);
	}
}
