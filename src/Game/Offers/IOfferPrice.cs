/*
 * An offer price, exposing only whether it is available.
 */
using BattleMechs.Client.Api.V1.Offers;

namespace Game.Offers
{
	public interface IOfferPrice
	{
		bool IsAvailable { get; }
	}
}
