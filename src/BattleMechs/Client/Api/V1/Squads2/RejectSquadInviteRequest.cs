/*
 * Declines a squad invite, sending the squad ID and an InviteRejectionReason value with it.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Squads2
{
	[ProtoContract]
	public class RejectSquadInviteRequest
	{
		[ProtoMember(1)]
		public string SquadId { get; set; }
		[ProtoMember(2)]
		public InviteRejectionReason Reason { get; set; }
	}
}
