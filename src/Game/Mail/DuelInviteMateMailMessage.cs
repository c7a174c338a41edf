/*
 * Duel invite sent to a teammate, carrying a team id on top of the shared duel invite data.
 */
namespace Game.Mail
{
	using BattleMechs.Client.Api.V1.Notifications;

    public class DuelInviteMateMailMessage: DuelInviteMailMessage
	{
		/// <summary>
		/// Copies the notification's server, invite and client fields into the base, then keeps the
		/// notification's team id.
		/// </summary>
		public DuelInviteMateMailMessage(DuelMateInviteReceived inviteMessage)
			: base(inviteMessage.DuelId, inviteMessage.MasterServerAddress, inviteMessage.MasterServerPort, inviteMessage.ResponsibleId, inviteMessage.ActualTo, inviteMessage.InviteId, inviteMessage.ClientVersion, inviteMessage.Store)
		{
			TeamId = inviteMessage.TeamId;
		}

        public DuelInviteMateMailMessage(string duelId, int teamId, InviteData data):
            base(duelId, data)
        {
            TeamId = teamId;
        }

        public int TeamId { get; private set; }
	}
}
