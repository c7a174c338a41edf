/*
 * Picks a concrete Offer subclass from an offer message's type string and assigns the message as
 * its data. Several trigger types share the global or personal implementations. Any unknown type
 * yields null, so callers must handle a missing offer.
 */
using BattleMechs.Client.Message.Offer;

namespace Game.Offers
{
    internal static class OfferFactory
    {
        public static Offer CreateOffer(OfferMessage offerMessage)
        {
            switch (offerMessage.type)
            {
                case "GLOBAL_OFFER":
                case "TRIGGER_BLOGGER":
                    return CreateWrapper<GlobalOffer>(offerMessage);
                case "WILD_OFFER":
                    return CreateWrapper<WildOffer>(offerMessage);
                case "STARTER_PACK":
                    return CreateWrapper<StarterPack>(offerMessage);
                case "PERSONAL_OFFER":
                case "TRIGGER_LEVEL_UP":
                case "TRIGGER_MECH_OBTAIN":
                case "TRIGGER_REWARD_FOR_LONG_OFFLINE":
                    return CreateWrapper<PersonalOffer>(offerMessage);
                default:
                    break;
            }
            return null;
        }

        private static T CreateWrapper<T>(OfferMessage data) where T : Offer, new()
        {
            var instance = new T();
            instance.Data = data;
            return instance;
        }
    }
}
