/*
 * Invites a player as opponent in a duel, with a Relation value that defaults to Any.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class InviteDuelOpponentRequest
	{
		[ProtoMember(1)]
		public string DuelId { get; set; }
		[ProtoMember(2)]
		public string PlayerId { get; set; }
		[ProtoMember(3)]
		public Relation Relation { get; set; }
	}
}
