/*
 * Proposal reward amounts as longs: hard, soft and premium, plus dronType with its
 * dronHardSummary.
 */
namespace BattleMechs.Client.Message
{
    public class ProposalRewardMessage
    {
        public long dronHardSummary;
        public string dronType;
        public long hard;
        public long premium;
        public long soft;
    }
}
