/*
 * Wraps a Collection of ProposalMessage entries in one message.
 */
namespace BattleMechs.Client.Message
{
    public class AllProposalsMessage
    {
        public Collection<ProposalMessage> proposals;
    }
}
