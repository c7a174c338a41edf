/*
 * Balance tables: one collection for equipment, one for mechs.
 */
namespace BattleMechs.Client.Message.balance
{
    public class BalanceDataMessage
    {
        public Collection<EquipBalance> Equips;
        public Collection<MechBalance> Mechs;
    }
}
