/*
 * Fills the clanmate bank with clan gold products, followed by at most one clan premium product.
 * Each gold product found for the gold SKU list gets a product element. From the premium SKU list
 * only the first product found is used; it is appended after the gold products with its own prefab
 * and a label showing a number of days.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameUI
{
    public class BankClanmateScreenPart : BankClanmateBaseScreenPart
    {
        [SerializeField]
        private List<string> _clanGoldProductsSku;

        [SerializeField]
        private List<string> _clanPremiumProductsSku;

        private const string ProductPrefabPath = "UI/InfoElements/BankClanProductInfoElement";
        private const string PremiumPrefabPath = "UI/InfoElements/BankClanPremiumInfoElement";
        private const string ClanPremiumDurationTag = "clan/premium_duration_";
        private const string GoldIconIdTag = "art_bank_case";
        private const string PremiumIconIdTag = "art_bank_prem";
        private const string DaysTag = "days";
        private const string DaysFormat = "{0} {1}";

        protected override void FillContent()
        {
            bankInfoPanel.Clear();

            List<MoneyController.Product> products = MoneyController.GetProductsBySku(_clanGoldProductsSku);

            for (int i = 0; i < products.Count; i++)
                AddClanHCElement(i, UIUtils.GetFormatedStringForBigValues(products[i].Amount), true, GoldIconIdTag + (i + 1), products[i].LocalizedPrice, products[i].Sku);

            List<MoneyController.Product> prem = MoneyController.GetProductsBySku(_clanPremiumProductsSku);

            // Any premium products after the first are ignored.
            if (prem.Count > 0)
            {
                MoneyController.Product product = prem[0];
                // Appending the premium product to the gold list places it after the gold
                // products; with three gold products its id is 3 and its duration suffix is 4.
                products.Add(product);
                var id = products.Count - 1;
                var dayword = Game.Localization.Localization.GetText(DaysTag, true);
                // The label is the Player.premiumDay_5_USD value, a space and the localized word
                // for days, not the product's amount.
                var valueTxt = string.Format(DaysFormat, Player.premiumDay_5_USD, dayword);
                AddClanPremElement(id, valueTxt, true, PremiumIconIdTag, products[id].LocalizedPrice, products[id].Sku);
            }
        }

        private void AddClanHCElement(int index, string valueTxt, bool isHC, string valueIconPath, string priceTxt, string sku)
        {
            var element = (BankInfoElement)bankInfoPanel.AddElement(ProductPrefabPath);
            element.name += valueTxt;

            // Gold and premium elements both take their text from the clan premium duration tag,
            // numbered by position.
            element.SetText(Game.Localization.Localization.GetText(ClanPremiumDurationTag + (index + 1)));
            element.SetValues(sku, valueTxt, isHC, valueIconPath, priceTxt);
            element.onElementClicked += OnBankElementClicked;
        }

        private void AddClanPremElement(int index, string valueTxt, bool isHC, string valueIconPath, string priceTxt, string sku)
        {
            var element = (BankInfoElement)bankInfoPanel.AddElement(PremiumPrefabPath);
            element.name += valueTxt;

            element.SetText(Game.Localization.Localization.GetText(ClanPremiumDurationTag + (index + 1)));
            element.SetValues(sku, valueTxt, isHC, valueIconPath, priceTxt);
            element.onElementClicked += OnBankElementClicked;
        }
    }
}
