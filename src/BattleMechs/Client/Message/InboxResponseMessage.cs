/*
 * Currency state as long totals for hard, influence, rp and soft, each paired with an int diff,
 * plus a premium long with no diff.
 */
namespace BattleMechs.Client.Message
{
    public class InboxResponseMessage
    {
        public long hard;
        public int hardDiff;
        public long influence;
        public int influenceDiff;
        public long premium;
        public long rp;
        public int rpDiff;
        public long soft;
        public int softDiff;
    }
}
