using BattleMechs.Client.Message.Offer.Item;

namespace Game.Offers
{
    /// <summary>
    /// Equipment item; its name, description and shown level come from the equipment's info.
    /// </summary>
    public class EquipOfferItem : FullInfoOfferItem<OfferItemEquipMessage, EquipmentFullInfo>
    {
        public string TypeId
        {
            get { return Data.typeId; }
        }

        public int Level
        {
            get { return Data.level; }
        }

        public override OfferItemType ItemType
        {
            get { return OfferItemType.Equip; }
        }

        protected override EquipmentFullInfo CreateInfo()
        {
            return new EquipmentFullInfo(Data.typeId, Data.level, Data.rank);
        }
    }
}
