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
		public long? RewardHard { get; set; }
		[ProtoMember(6)]
		public long? RewardSoft { get; set; }
		[ProtoMember(7)]
		public long? RewardWp { get; set; }
	}
}
