namespace Game.Offers
{
    /// <summary>
    /// An offer given to one player: it waits until Start and then lasts Duration, read or not.
    /// </summary>
    public class PersonalOffer : Offer
    {
        public PersonalOffer()
        { }

        public long Duration
        {
            get { return DurationInMilliseconds; }
        }

        public long Start
        {
            get { return Data.startTime; }
        }

        public override long GetTtl(long time)
        {
            return ComputeTtl(time, Start, Duration);
        }

        protected override OfferState ComputeState(long time, int playerLevel)
        {
            if (time < Start)
                return OfferState.NotStarted;
            // Both ends are inclusive, as for the other offers.
            if (time <= Start + Duration)
                return Read ? OfferState.Read : OfferState.Unread;
            return OfferState.Invalidated;
        }

        /// <summary>
        /// A waiting offer is checked again when it starts, a running one when it ends.
        /// </summary>
        protected override long? GetNextUpdateTime()
        {
            switch (State)
            {
                case OfferState.NotStarted:
                    return Start;
                case OfferState.Read:
                case OfferState.Unread:
                    return Start + Duration;
            }
            return null;
        }
    }

    /// <summary>
    /// An offer shown to every player in the same time window.
    /// </summary>
    public class GlobalOffer : PersonalOffer
    {
        public GlobalOffer()
        { }
    }
}
