/*
 * Reward amounts as ints, plus a Payload string and a Signature string sent alongside them.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Leagues
{
	[ProtoContract]
	public class SeasonRewardTransaction
	{
		[ProtoMember(1)]
		public int RewardHard { get; set; }
		[ProtoMember(2)]
		public int RewardSoft { get; set; }
		[ProtoMember(3)]
		public int RewardWp { get; set; }
		[ProtoMember(4)]
		public string Payload { get; set; }
		[ProtoMember(5)]
		public string Signature { get; set; }
	}
}
