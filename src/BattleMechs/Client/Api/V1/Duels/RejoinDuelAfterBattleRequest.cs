/*
 * Returns to a duel after a battle, naming both the duel and the game id.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class RejoinDuelAfterBattleRequest
	{
		[ProtoMember(1)]
		public string DuelId { get; set; }
		[ProtoMember(2)]
		public string GameId { get; set; }
	}
}
