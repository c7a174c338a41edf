/*
 * Duel invite sent to an opponent; it adds no fields and only builds the base duel invite, either
 * from a received notification or from a duel id plus stored InviteData.
 */
namespace Game.Mail
{
	using BattleMechs.Client.Api.V1.Notifications;

	public class DuelInviteOpponentMailMessage: DuelInviteMailMessage
	{
        public DuelInviteOpponentMailMessage(DuelOpponentInviteReceived inviteMessage)
			: base(inviteMessage.DuelId, inviteMessage.MasterServerAddress, inviteMessage.MasterServerPort, inviteMessage.ResponsibleId, inviteMessage.ActualTo, inviteMessage.InviteId, inviteMessage.ClientVersion, inviteMessage.Store)
		{
		}

        public DuelInviteOpponentMailMessage(string duelId, InviteData data):
            base(duelId, data)
        {
        }
    }
}
