/*
 * Withdraws a teammate invite sent to the given player in a duel.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class CancelDuelMateInviteRequest
	{
		[ProtoMember(1)]
		public string DuelId { get; set; }
		[ProtoMember(2)]
		public string PlayerId { get; set; }
	}
}
