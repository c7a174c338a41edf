/*
 * Declines an opponent invite, giving an InviteRejectionReason such as the incompatible-version
 * subtype.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class RejectDuelOpponentInviteRequest
	{
		[ProtoMember(1)]
		public string DuelId { get; set; }
		[ProtoMember(2)]
		public InviteRejectionReason Reason { get; set; }
	}
}
