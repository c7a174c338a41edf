/*
 * Shows a premium offer item's duration as a whole number of days, using the shared View show
 * cycle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Offers.UI
{
    public class PremiumOfferItemView : View<PremiumOfferItem>, IOfferItemView
    {
        [SerializeField] private Text _duration;

        /// <summary>
        /// Explicit cast: an item of any other type throws InvalidCastException.
        /// </summary>
        void IOfferItemView.SetModel(IOfferItem model)
        {
            SetModel((PremiumOfferItem)model);
        }

        /// <summary>
        /// Integer division with a floor of 1: 72 hours gives 3, 30 gives 1, and anything under 24
        /// also gives 1.
        /// </summary>
        private static long GetDays(long hours)
        {
            var days = Math.Max(hours / 24, 1);
            return days;
        }
        
        protected override void OnShow()
        {
            base.OnShow();

            if (!ModelChanged) return;

            _duration.text = _model != null ? GetDays(_model.Duration).ToString() : string.Empty;
        }

        void IOfferItemView.Destroy()
        {
            Destroy();
        }
    }
}
