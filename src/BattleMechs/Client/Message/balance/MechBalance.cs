/*
 * Balance values for one mech type at a given level and rank: health, move speed and speed scale,
 * per-slot equip flags, ability key and icon, and display texts.
 */
namespace BattleMechs.Client.Message.balance
{
    public class MechBalance
    {
        public string AbilityIcon;
        public string AbilityKey;
        public string Description;
        public int DisplayLevel;
        public Collection<int> EquipSlotFlags;
        public int HealthPoints;
        public int Level;
        public float MoveSpeed;
        public string Name;
        public int Rank;
        public double SpeedScale;
        public string TypeId;
    }
}
