/*
 * Personal offer whose discount is a price ratio and whose read time is shared with its siblings.
 * Reading one offer marks every other unread WILD_OFFER as read at the same time and asks
 * OfferManager to update its state. Before Start an unread offer is NotStarted, after that it is
 * Unread. Once read, it is Read for Duration after ReadTime and Invalidated afterwards.
 * GetNextUpdateTime returns the next of these boundaries.
 */
using System;
using BattleMechs.Client.Message.Offer;
using Game.Core;

namespace Game.Offers
{
    class WildOffer : PersonalOffer
    {
        public WildOffer()
        { }

        public override string DiscountKey
        {
            get { return "feature/offer/profit"; }
        }

        public override float ComputeDiscount(float price, float prevPrice)
        {
            // No discount unless the previous price is higher; for example, price 100 and
            // prevPrice 100 give 0.
            if (prevPrice <= price)
            {
                return 0;
            }
            // A ratio, not a percentage: price 100 and prevPrice 250 give 2.5 before
            // RoundDiscount.
            double discount = prevPrice/(double) price;

            return RoundDiscount(discount);
        }

        public override  void SetReadTime(long time)
        {
            base.SetReadTime(time);
            
            var sameOffers = MenuContext.OfferManager.GetOffersByType("WILD_OFFER");
            foreach (var offer in sameOffers)
            {
                // A sibling's SetReadTime runs this loop again; skipping this offer and offers
                // already read keeps it from revisiting them.
                if (offer.Read || ReferenceEquals(offer, this))
                {
                    continue;
                }
                offer.SetReadTime(time);
                MenuContext.OfferManager.UpdateOfferState(offer as Offer);
            }
        }

        public override long GetTtl(long time)
        {
            return Read && ReadTime.HasValue ? ComputeTtl(time, ReadTime.Value, Duration) : Duration;
        }

        public override bool ShowFakePrice
        {
            // Gold-only offers show no crossed-out price.
            get { return !ContainsGoldOnly; }
        }

        public bool ContainsGoldOnly
        {
            get
            {
                // True only for exactly one item that is a currency item of type GOLD.
                if (Items.Count > 1)
                {
                    return false;
                }

                CurrencyOfferItem o = Items[0] as CurrencyOfferItem;

                if (o == null)
                {
                    return false;
                }

                return o.Type == "GOLD";
            }
        }

        protected override OfferState ComputeState(long time, int playerLevel)
        {
            OfferState state = OfferState.Invalidated;

            if (Read)
            {
                if (time >= ReadTime && time <= ReadTime + Duration)
                {
                    state = OfferState.Read;
                }
            }
            else
            {
                // An unread offer stays NotStarted until Start.
                state = time < Start ? OfferState.NotStarted : OfferState.Unread;
            }

            return state;
        }

        protected override long? GetNextUpdateTime()
        {
            // Unread and Invalidated have no scheduled update, so they return null.
            var nextUpdate = ((long?) null);
            switch (State)
            {
                case OfferState.Read:
                    nextUpdate = ReadTime + Duration;
                    break;
                case OfferState.NotStarted:
                    nextUpdate = Start;
                    break;
            }

            return nextUpdate;
        }
    }
}
