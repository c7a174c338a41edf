/*
 * Displays one currency offer item as an icon, an optional amount-based image and the amount as
 * text. The shared CurrencyOfferItemViewConfig is loaded from Resources in Startup and released in
 * Cleanup. Each show refreshes the visuals only when the model changed, and the config chooses the
 * sprites.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Offers.UI
{
    public class CurrencyOfferItemView : View<CurrencyOfferItem>, IOfferItemView
    {
        [SerializeField] 
        private Image _currencyIcon;
        [SerializeField] 
        private Image _currencyImage;
        [SerializeField]
        private Text _count;

        private CurrencyOfferItemViewConfig _config;
        private const string ConfigPath = "UI/Offers/CurrencyOfferItemViewConfig";

        void IOfferItemView.SetModel(IOfferItem model)
        {
	        // The explicit cast throws InvalidCastException if the container passes any IOfferItem
	        // that is not a CurrencyOfferItem.
	        SetModel((CurrencyOfferItem)model);
        }

        protected override void Startup()
        {
	        base.Startup();
	        _config = Resources.Load<CurrencyOfferItemViewConfig>(ConfigPath);
        }

        protected override void Cleanup()
        {
	        _config = null;
	        base.Cleanup();
        }

        protected override void OnShow()
        {
	        base.OnShow();

	        if (!ModelChanged)
	        {
		        return;
	        }

	        // With no model both sprites stay null, so the icon is cleared rather than left
	        // showing a previous item.
	        Sprite currencyIcon = null;
	        Sprite currencyImage = null;

            if (_model != null)
            {
	            _config.GetImageAndIcon(_model.Type, _model.Amount, out currencyIcon, out currencyImage);
            }

            _currencyIcon.sprite = currencyIcon;
            // Only the image slot is optional in the prefab; the icon and count fields are used
            // without a null check.
            if (_currencyImage != null)
            {
	            _currencyImage.sprite = currencyImage;
            }

            _count.text = _model != null ? _model.Amount.ToString() : string.Empty;
        }

        void IOfferItemView.Destroy()
        {
	        Destroy();
        }
    }
}
