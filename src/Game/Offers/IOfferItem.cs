/*
 * An offer item, identified only by its item type.
 */
using BattleMechs.Client.Api.V1.Profile;
using BattleMechs.Client.Api.V1.Offers;
namespace Game.Offers
{
	public interface IOfferItem
	{
		OfferItemType ItemType { get; }
	}
}
