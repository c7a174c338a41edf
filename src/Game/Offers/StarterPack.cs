/*
 * Starter-pack offer shown only to players whose level is at least RequiredLevel and below
 * DisabledLevel. Before it is read its state is Unread. Once read, it stays Read for Duration
 * milliseconds after ReadTime and is Invalidated after that. GetNextUpdateTime returns that expiry
 * moment while the offer is Read.
 */
using Scripts.Utils;
using UnityEngine;

namespace Game.Offers
{
    class StarterPack : Offer
    {
        public StarterPack()
        { }

        public long Duration
        {
            get { return DurationInMilliseconds; }
        }

        public int RequiredLevel
        {
            get { return Data.requiredLevel; }
        }

        public int DisabledLevel
        {
            get { return Data.disabledLevel; }
        }

        public override long GetTtl(long time)
        {
            // Unread offers report the full duration as their time to live.
            return Read ? ComputeTtl(time, ReadTime.Value, Duration) : Duration;
        }

        protected override OfferState ComputeState(long time, int playerLevel)
        {
            OfferState state = OfferState.Invalidated;

            // Example: RequiredLevel 5 and DisabledLevel 10 admit levels 5 to 9; level 10 gives
            // Invalidated.
            if (playerLevel >= RequiredLevel && playerLevel < DisabledLevel)
            {
                if (Read)
                {
                    // Both bounds are inclusive, so at exactly ReadTime + Duration the offer is
                    // still Read.
                    if (time >= ReadTime && time <= ReadTime + Duration)
                    {
                        state = OfferState.Read;
                    }
                }
                else
                {
                    state = OfferState.Unread;
                }
            }

            return state;
        }

        protected override long? GetNextUpdateTime()
        {
            return State == OfferState.Read ? ReadTime + Duration : (long?) null;
        }
    }
}
