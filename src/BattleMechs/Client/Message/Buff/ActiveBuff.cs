/*
 * One active buff: its ID, its classifier and its ActiveTill time as a long.
 */
namespace BattleMechs.Client.Message.Buff
{
    public class ActiveBuff
    {
        public long ActiveTill;
        public string Classifier;
        public string id;
    }
}
