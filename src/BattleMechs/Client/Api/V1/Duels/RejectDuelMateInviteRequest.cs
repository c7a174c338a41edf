/*
 * Declines a teammate invite for one team of a duel, with a reason object that may be a subtype of
 * InviteRejectionReason.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class RejectDuelMateInviteRequest
	{
		[ProtoMember(1)]
		public string DuelId { get; set; }
		[ProtoMember(2)]
		public int TeamId { get; set; }
		[ProtoMember(3)]
		public InviteRejectionReason Reason { get; set; }
	}
}
