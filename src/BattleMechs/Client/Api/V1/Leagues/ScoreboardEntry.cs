/*
 * One scoreboard row: player, clan, scores, legendary trophies, current division, a pending
 * division change, the previous division and the reward from the previous season's end.
 */
using BattleMechs.Client.Message;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Leagues
{
	[ProtoContract]
	public class ScoreboardEntry
	{
		[ProtoMember(1)]
		public Players.Player Player { get; set; }
		[ProtoMember(2)]
		public PlayerClan Clan { get; set; }
		[ProtoMember(3)]
		public long Scores { get; set; }
		[ProtoMember(4)]
		public int LegendaryTrophies { get; set; }
		[ProtoMember(5)]
		public DivisionInfo Division { get; set; }
		[ProtoMember(6)]
		public DivisionChange ChangeDivision { get; set; }
		[ProtoMember(7)]
		public DivisionInfo PreviousDivision { get; set; }
		[ProtoMember(8)]
		public SeasonEndReward PreviousSeasonEndReward { get; set; }
	}
}
