/*
 * Withdraws the opponent invite of a duel; only the duel id is sent.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class CancelDuelOpponentInviteRequest
	{
		[ProtoMember(1)]
		public string DuelId { get; set; }
	}
}
