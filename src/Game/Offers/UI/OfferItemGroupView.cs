/*
 * Hands out a list of offer items to a fixed set of slots by index. With 3 slots and 2 items, the
 * third slot gets null and shows empty. A null list empties every slot, and items beyond the slot
 * count are not shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Offers.UI
{
    public class OfferItemGroupView : View<List<IOfferItem>>
    {
        [SerializeField]
        private List<OfferItemCommonView> _itemViews;

        protected override void OnShow()
        {
	        base.OnShow();

	        if (!ModelChanged)
	        {
		        return;
	        }

	        for (int i = 0; i < _itemViews.Count; i++)
	        {
		        _itemViews[i].SetModel((_model != null && i < _model.Count) ? _model[i] : null);
	        }
        }
    }
}
