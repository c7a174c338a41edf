using Game.Resource;

namespace Game.Offers
{
    /// <summary>
    /// Base for an item whose name, description and shown level come from a full info I, built
    /// from the message when it is attached and dropped when it is detached.
    /// </summary>
    public abstract class FullInfoOfferItem<C, I> : OfferItem<C>
        where C : class
        where I : AbstractFullInfo, IHaveCommonInfo, IUpgradableItem
    {
        private I _info;

        public string Name
        {
            get { return _info.Name; }
        }

        public string Description
        {
            get { return _info.Description; }
        }

        public int DisplayLevel
        {
            get { return _info.DisplayLevel; }
        }

        protected abstract I CreateInfo();

        protected override void AttachData()
        {
            _info = CreateInfo();
        }

        protected override void DetachData()
        {
            _info = null;
        }
    }
}
