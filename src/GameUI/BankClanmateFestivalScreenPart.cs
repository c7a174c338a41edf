/*
 * Fills the clanmate bank with the festival products listed by SKU in the inspector, one element
 * per product returned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameUI
{
    public class BankClanmateFestivalScreenPart : BankClanmateBaseScreenPart
    {
        [SerializeField]
        private List<string> _productsSku;

        private const string CurrencyIconTag = "art_Bank_4J_";

        /// <summary>
        /// These are localization suffixes indexed by product position: the first product uses
        /// suffix 1, the second 2 and the third 5, so the list needs one entry for each product
        /// returned.
        /// </summary>
        private readonly List<int> LocIndexes = new List<int> {1, 2, 5};

        private const string ClanPremiumDurationTag = "clan/premium_duration_";

        protected override void FillContent()
        {
            bankInfoPanel.Clear();

            List<MoneyController.Product> products = MoneyController.GetProductsBySku(_productsSku);

            for (int i = 0; i < products.Count; i++)
                AddElement(i, UIUtils.GetFormatedStringForBigValues(products[i].Amount), true, CurrencyIconTag + (i + 1), products[i].LocalizedPrice, products[i].Sku);
        }

        private void AddElement(int index, string valueTxt, bool isHC, string valueIconPath, string priceTxt, string sku)
        {
            var element = (BankInfoElement)bankInfoPanel.AddElement();
            element.name += valueTxt;
            element.SetText(Game.Localization.Localization.GetText(ClanPremiumDurationTag + LocIndexes[index]));
            element.SetValues(sku, valueTxt, isHC, valueIconPath, priceTxt);
            element.onElementClicked += OnBankElementClicked;
        }
    }
}
