/*
 * Short battle-chest summary: the chest type, the current honor and the honor needed for the next
 * chest.
 */
namespace BattleMechs.Client.Message.Chest
{
    public class BattleChestInfoLite
    {
        public string ChestType;
        public int CurrentHonor;
        public int NextChestHonor;
    }
}
