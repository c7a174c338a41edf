using BattleMechs.Client.Message.Offer.Item;

namespace Game.Offers
{
    /// <summary>
    /// Equipment item; its name, description and shown level come from the equipment's info.
    /// </summary>
    public class EquipOfferItem : OfferItem<OfferItemEquipMessage>
    {
        private EquipmentFullInfo _info;

        public string TypeId
        {
            get { return Data.typeId; }
        }

        public int Level
        {
            get { return Data.level; }
        }

        public int Rank
        {
            get { return Data.rank; }
        }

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

        public override OfferItemType ItemType
        {
            get { return OfferItemType.Equip; }
        }

        protected override void AttachData()
        {
            _info = new EquipmentFullInfo(Data.typeId, Data.level, Data.rank);
        }

        protected override void DetachData()
        {
            _info = null;
        }
    }
}
