/*
 * A stored buff entry: its ID and its integer amount.
 */
namespace BattleMechs.Client.Message.Buff
{
    public class StoredBuff
    {
        public int Amount;
        public string id;
    }
}
