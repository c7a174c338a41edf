/*
 * How to reach a game: game id, mode and type, location, team index, a UDP address and the game
 * config version id.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Matchmaking2
{
	[ProtoContract]
	public class GameRoomInfo
	{
		[ProtoMember(1)]
		public string GameId { get; set; }
		[ProtoMember(2)]
		public GameMode GameMode { get; set; }
		[ProtoMember(3)]
		public GameType GameType { get; set; }
		[ProtoMember(4)]
		public string Location { get; set; }
		[ProtoMember(5)]
		public int TeamIndex { get; set; }
		[ProtoMember(6)]
		public string UdpAddress { get; set; }
		[ProtoMember(7)]
		public string GameConfigVersionId { get; set; }
	}
}
