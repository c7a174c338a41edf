using BattleMechs.Client.Api.V1.Offers;

namespace Game.Offers
{
    public enum OfferState
    {
        /// <summary>
        /// Не просмотрен.
        /// </summary>
        Unread,

        /// <summary>
        /// Просмотрен.
        /// </summary>
        Read,

        /// <summary>
        /// Не начался.
        /// </summary>
        NotStarted,

        /// <summary>
        /// Не актуален.
        /// </summary>
        Invalidated
    }
}
