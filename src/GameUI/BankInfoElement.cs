/*
 * Drives one purchasable bank entry, showing amount, currency icon, item icon and price, and
 * reporting clicks with its SKU through onElementClicked. ShowLoading and HideLoading bracket a
 * purchase request; while it is in progress, clicks are ignored. If the request lasts longer than
 * one second, the small loader gives way to the full loading splash. A separate pair of methods
 * hides the price and disables the buy button while a conversion rate loads.
 */
using System;
using System.Collections;

using Game.Core;
using Game.Localization;

using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class BankInfoElement : BaseInfoPanelElement
    {
        public Text valueText;
        public Image currencyImage;
        public ChangeIconById iconImage;
        public Text priceText;
        public Sprite scIcon;
        public Sprite hcIcon;
        public Text defaultPrice;
        public SmallUILoadingIndicator loader;
        public GameObject priceBlock;
        public GameObject conversionRateLoader;
        public Button buyButton;

        public Action<string, BankInfoElement> onElementClicked;

        /// <summary>
        /// Set by ShowLoading and cleared by HideLoading; OnClicked and the delayed coroutine both
        /// check it.
        /// </summary>
        private Boolean _inProgress = false;

        private const Single FullLoadingShowDelay = 1.0f;

        private const String defaultPriceLabelTag = "special/lunar_original_price_text";

        public string Sku { get; private set; }

        private void OnDestroy()
        {
            // Drops the callback on destroy so the element keeps no reference to its listener.
            onElementClicked = null;
        }

        public void SetValues(String sku, String valueTxt, Boolean isHC, String iconId, String priceTxt)
        {
            Sku = sku;
            valueText.text = valueTxt;
            // The currency image is optional; without one, only the texts and the item icon are
            // set.
            if (currencyImage != null)
            {
                currencyImage.sprite = isHC ? hcIcon : scIcon;
            }
            priceText.text = priceTxt;
            
            SetImage(iconId);
        }

        public override void SetImage(string iconId)
        {
            ChangeIconById.Change(iconId, iconImage.gameObject);
        }

        public void OnClicked()
        {
            if(_inProgress) return;

            if (onElementClicked != null)
            {
                onElementClicked(Sku, this);
            }
        }

        public void ShowLoading()
        {
            _inProgress = true;
            loader.gameObject.SetActive(true);
            StartCoroutine(ServerResponseWaitingCoroutine());
        }

        public void HideLoading()
        {
            loader.gameObject.SetActive(false);
            MenuContext.CoreGameUI.HideLoadingSplash();
            _inProgress = false;
        }

        public void ShowConversionRateLoader()
        {
            priceBlock.SetActive(false);
            conversionRateLoader.SetActive(true);
            buyButton.interactable = false;
        }

        public void HideConversionRateLoader()
        {
            conversionRateLoader.SetActive(false);
            priceBlock.SetActive(true);
            buyButton.interactable = true;
        }

        public void ShowDefaultPricePanel(string defPrice)
        {
            // Joins the localized label and the given price with a space, then reveals the parent
            // object that holds the text.
            defaultPrice.text = String.Format("{0} {1}", Localization.GetText(defaultPriceLabelTag, true), defPrice);
            defaultPrice.transform.parent.gameObject.SetActive(true);
        }

        private IEnumerator ServerResponseWaitingCoroutine()
        {
            yield return new WaitForSeconds(FullLoadingShowDelay);
            // If HideLoading ran within the one-second delay, nothing happens here. Otherwise the
            // small loader is replaced by the full splash, which HideLoading later hides.
            if (_inProgress)
            {
                loader.gameObject.SetActive(false);
                MenuContext.CoreGameUI.ShowLoadingSplash(true);
            }

        }
    }
}
