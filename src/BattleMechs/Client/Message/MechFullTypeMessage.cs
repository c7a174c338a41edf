/*
 * Adds to FullTypeMessage a mech's default equipment, shop and premium flags, level, rank and
 * skin.
 */
namespace BattleMechs.Client.Message
{
    public class MechFullTypeMessage : FullTypeMessage
    {
        public Collection<SlotsKeyValuePair> defaultEquipments;
        public bool inShop;
        public bool isPremium;
        public int level;
        public int rank;
        public string skin;
    }
}
