namespace Solvovel.App.Components
{
	/// <summary>
	/// An item of a select group, told when it is selected or deselected.
	/// </summary>
	public interface ISelectable
	{
		void SetSelection(bool select);
	}
}
