/*
 * Squad invite mail that adds a squad id to the base invite fields, built either from a received
 * notification or from a squad id plus stored InviteData.
 */
namespace Game.Mail
{
	using BattleMechs.Client.Api.V1.Notifications;

	public class SquadInviteMailMessage: InviteMailMessage
	{
		public SquadInviteMailMessage(SquadInviteReceived inviteMessage): 
            base (inviteMessage.MasterServerAddress, inviteMessage.MasterServerPort, inviteMessage.ResponsibleId, inviteMessage.ActualTo, inviteMessage.InviteId, inviteMessage.ClientVersion, inviteMessage.Store)
		{
			SquadId = inviteMessage.SquadId;
		}

        public SquadInviteMailMessage(string squadId, InviteData data) :
            base(data)
        {
            SquadId = squadId;
        }

        public string SquadId { get; private set; }
	}
}
