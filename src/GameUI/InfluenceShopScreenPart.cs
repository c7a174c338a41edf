/*
 * Rebuilds the influence shop each time the screen is shown. It destroys the old rows, loads the
 * INFLUENCE products sorted by ascending Amount, and creates one row per product under _content.
 * It then asks the money controller for the current conversion cost and refreshes every row's
 * price when that call returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameUI
{
    public class InfluenceShopScreenPart : BaseUIScreenPart
    {
        [SerializeField] private Transform _content;

        private readonly List<InfluenceShopListElement> _elements = new List<InfluenceShopListElement>();
        private List<MoneyController.Product> _products;

        protected override void OnShowActions()
        {
            base.OnShowActions();

            // Rows from the previous showing are destroyed first, so products never appear twice.
            for (var i = 0; i < _elements.Count; i++)
            {
                UnityEngine.Object.Destroy(_elements[i].gameObject);
            }
            _elements.Clear();
            _products = MoneyController.ProductsByType("INFLUENCE");
            _products.Sort((l, r) => l.Amount.CompareTo(r.Amount));
            for (var i = 0; i < _products.Count; i++)
            {
                _elements.Add(InfluenceShopListElement.Create(_products[i], _content));
            }

            // The same callback is passed for both outcomes, so prices refresh even when the cost
            // update fails.
            Game.Core.ApplicationContext.MoneyController.UpdateInfluenceConversionCost(UpdateConversionCostCallback, UpdateConversionCostCallback);
        }

        public void OnBackButtonClick()
        {
            Game.Core.MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen(true);
        }

        private void UpdateConversionCostCallback()
        {
            for (int i = 0; i < _elements.Count; i++)
            {
                _elements[i].RefreshPrice();
            }
        }
    }
}
