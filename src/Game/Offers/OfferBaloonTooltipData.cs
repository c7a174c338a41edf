/*
 * Holds what one offer tooltip needs: a localization key, how long it stays up, and the offer ids
 * it points at. Its click handler opens the offers screen on the first of those offers.
 */
using System.Collections.Generic;
using Game;
using Game.Core;
using GameUI;

namespace Game.Offers
{
    public class OfferBaloonTooltipData
    {
        public BattleMechs.Client.Message.Collection<string> OffersId { get; private set; }

        public string LocalizationKey { get; private set; }

        public float IdleDuration { get; private set; }

        public OfferBaloonTooltipData(string key, float idleDuration, BattleMechs.Client.Message.Collection<string> offers)
        {
            LocalizationKey = key;
            IdleDuration = idleDuration;
            OffersId = offers;
        }
        
        public void OnTransitionClick()
        {
            // With null or empty OffersId the screen still opens, with an empty SelectedOfferID;
            // with ids "a" and "b" it selects "a".
            var offerId = OffersId != null && OffersId.Count > 0 ? OffersId[0] : string.Empty;
            GameUI.UIScreen.Show(ScreensManager.Screens.Offers, new Dictionary<string, string> { { "SelectedOfferID", offerId }});
        }
    }
}
