/*
 * Full duel state: master id, two teams, whether a single team may play, preferences, allowed
 * locations, the running game room if any, and milliseconds until game start. InGame and
 * MillisTillGameStart may be null.
 */
using BattleMechs.Client.Api.V1.Matchmaking2;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class Duel
	{
		[ProtoMember(1)]
		public string MasterId { get; set; }
		[ProtoMember(2)]
		public DuelTeam Team1 { get; set; }
		[ProtoMember(3)]
		public DuelTeam Team2 { get; set; }
		[ProtoMember(4)]
		public bool AllowSingleTeamGame { get; set; }
		[ProtoMember(5)]
		public DuelPreferences DuelPreferences { get; set; }
		[ProtoMember(6)]
		public DuelLocationConfig LocationConfig { get; set; }
		[ProtoMember(7)]
		public GameRoomInfo InGame { get; set; }
		[ProtoMember(8)]
		public long? MillisTillGameStart { get; set; }
	}
}
