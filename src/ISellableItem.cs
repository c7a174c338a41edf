/*
 * An item that can be sold: it exposes its id, sale price and upgrade type, and sells through
 * callbacks.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using ProtoBuf;

public interface ISellableItem
{
	string Id { get; }

	Price GetSaleCost ();

	/// <summary>
	/// The bool asks the check to show an error when selling is not allowed.
	/// </summary>
	bool CanSell (bool showError);

	void Sell (System.Action<SellResponse> OnSuccess, ErrorCallback OnFail);

	UpgradeType GetUpgradeType ();	
}
