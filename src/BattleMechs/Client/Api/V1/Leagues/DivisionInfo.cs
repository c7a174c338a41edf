/*
 * Division details: league name, number, the score range from ScoresStart to ScoresEnd, and three
 * optional rewards that stay null when unset.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Leagues
{
	[ProtoContract]
	public class DivisionInfo
	{
		[ProtoMember(1)]
		public string League { get; set; }
		[ProtoMember(2)]
		public int Number { get; set; }
		[ProtoMember(3)]
		public long ScoresStart { get; set; }
		[ProtoMember(4)]
		public long ScoresEnd { get; set; }
		[ProtoMember(5)]
		public int? RewardHard { get; set; }
		[ProtoMember(6)]
		public int? RewardSoft { get; set; }
		[ProtoMember(7)]
		public int? RewardWp { get; set; }
	}
}
