/*
 * Asks to return to a squad after a game, sending the squad ID, the game ID and an integer Level.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Squads2
{
	[ProtoContract]
	public class RejoinSquadAfterBattleRequest
	{
		[ProtoMember(1)]
		public string SquadId { get; set; }
		[ProtoMember(2)]
		public string GameId { get; set; }
		[ProtoMember(3)]
		public int Level { get; set; }
	}
}
