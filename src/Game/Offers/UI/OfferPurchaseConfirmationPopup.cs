/*
 * A popup that confirms a finished offer purchase with a localized title and the offer's items.
 * Create loads or takes the popup original, spawns it, stores the offer and binds the close
 * callback. Start then picks the title and spawns the group view for the offer's template, passing
 * it the offer's item list. Create sets the offer right after spawning, before Unity calls Start,
 * which reads it.
 */
using System;
using GameUI;
using UnityEngine;
using UnityEngine.UI;
using GameUI;

namespace Game.Offers.UI
{
    public class OfferPurchaseConfirmationPopup : Window
    {
        private const string ConfigPath = "UI/Offers/OfferItemGroupViewOriginalLookUpTable";
        private const string PurchaseSuccessKey = "feature/offer/success";
        private const string FreeSuccessKey = "feature/offer/free_success";

        private IOffer _offer;

        [SerializeField]
        private Transform _viewsMountingPoint;
        [SerializeField]
        private Text _title;

        public static OfferPurchaseConfirmationPopup Create(string path, IOffer offer, Action onClose = null)
        {
	        var original = Resources.Load(path);
	        // Returns null when nothing loads from the path, without attempting to spawn.
	        return original != null ? Create(original, offer, onClose) : null;
        }

        public static OfferPurchaseConfirmationPopup Create(UnityEngine.Object original, IOffer offer, Action onClose)
        {
	        OfferPurchaseConfirmationPopup popup = ViewFactory.CreateView<OfferPurchaseConfirmationPopup>(original);
	        if (popup != null)
	        {
		        popup._offer = offer;
		        // Only the close callback is bound; the other three bindings are passed as null.
		        popup.Bind(null, null, null, onClose);
	        }
	        return popup;
        }

        public override void Start()
        {
            base.Start();

            string key = PurchaseSuccessKey;
            InGameCurrency cash = _offer.RealPrice as InGameCurrency;
            // A zero-amount in-game currency price counts as free. Any other price, including
            // non-currency prices, keeps the purchase title.
            if (cash != null && cash.Amount ==0)
            {
                key = FreeSuccessKey;
            }

            _title.text = Localization.Localization.GetText(key, true);

            ViewOriginalLookUpTable viewOriginalLookUpTable = Resources.Load<ViewOriginalLookUpTable>(ConfigPath);
            UnityEngine.Object viewOriginal = viewOriginalLookUpTable.GetOriginal(_offer.Template);

            // When no group view is registered for the template, the popup shows only its title.
            if (viewOriginal != null)
            {
                OfferItemGroupView offerItemGroupView = ViewFactory.CreateView<OfferItemGroupView>(viewOriginal, _viewsMountingPoint);
                if (offerItemGroupView != null)
                {
                    offerItemGroupView.SetModel(_offer.Items);
                }
            }
        }
    }
}
