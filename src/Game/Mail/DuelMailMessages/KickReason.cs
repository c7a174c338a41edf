/*
 * Why a duel member was kicked: by another peer or by the leader.
 */
namespace Game.Mail.DuelMailMessages
{
    public enum KickReason
    {
		ByOtherPeer,
		ByLeader,
    }
}
