/*
 * Renders an offer price as an optional currency icon plus text, refreshing only when the model
 * changed. A positive in-game amount shows the icon from PriceViewConfig and the number, while
 * zero or less shows localized free text with no icon. A Real price shows the product's localized
 * price, or "???" when there is no product. A null or other model leaves the text empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Offers.UI
{
    public class PriceView : View<IOfferPrice>
    {
        private const string NoModelMark = "???";
        private const string ConfigPath = "UI/Offers/PriceViewConfig";
        private const string GetForFreeKey = "Get";
        
        [SerializeField] private Image _currencyIcon;
        [SerializeField] private Text _count;
        
        private PriceViewConfig _config;

        protected override void Startup()
        {
            base.Startup();

            _config = Resources.Load<PriceViewConfig>(ConfigPath);
        }

        protected override void Cleanup()
        {
            _config = null;
            
            base.Cleanup();
        }

        protected override void OnShow()
        {
            base.OnShow();

            if (!ModelChanged) return;

            var hasIcon = false;
            Sprite icon = null;
            var value = string.Empty;
            if (_model != null)
            {
                if (_model is InGameCurrency)
                {
                    var currency = (InGameCurrency) _model;
                    if (currency.Amount > 0)
                    {
                        // If the config has no entry for this currency type, the icon stays null
                        // and is hidden below.
                        icon = _config.GetCurrencyIcon(currency.Type);
                        value = currency.Amount.ToString();
                    }
                    else
                    {
                        icon = null;
                        value = Game.Localization.Localization.GetText(GetForFreeKey, false);
                    }
                }
                else if (_model is Real)
                {
                    var product = ((Real) _model).Product;
                    value = product != null ? product.LocalizedPrice : NoModelMark;
                }
                
                hasIcon = icon != null;
            }
            // The icon object is hidden whenever no sprite was chosen, including the free and Real
            // cases.
            _currencyIcon.gameObject.SetActive(hasIcon);
            _currencyIcon.sprite = icon;

            _count.text = value;
        }
    }
}
