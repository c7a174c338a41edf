using System.Collections.Generic;
using BattleMechs.Client.Message.Offer.Item;

namespace Game.Offers
{
    /// <summary>
    /// Mech item with the equipment it comes with, keyed by slot; its name, description and shown
    /// level come from the mech's info.
    /// </summary>
    public class MechOfferItem : FullInfoOfferItem<OfferItemMechMessage, MechFullInfo>
    {
        private Dictionary<int, EquipOfferItem> _equips;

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

        public string SkinId
        {
            get { return Data.skinId; }
        }

        public Dictionary<int, EquipOfferItem> Equips
        {
            get { return _equips; }
        }

        public override OfferItemType ItemType
        {
            get { return OfferItemType.Mech; }
        }

        protected override MechFullInfo CreateInfo()
        {
            return new MechFullInfo(Data.typeId, Data.level, Data.rank, Data.skinId ?? string.Empty);
        }

        protected override void AttachData()
        {
            base.AttachData();
            _equips = new Dictionary<int, EquipOfferItem>();
            if (Data.equips != null)
            {
                foreach (var equip in Data.equips)
                {
                    // A later equipment for the same slot replaces the earlier one.
                    _equips[equip.slot] = new EquipOfferItem { Data = equip };
                }
            }
        }

        protected override void DetachData()
        {
            base.DetachData();
            _equips = null;
        }
    }
}
