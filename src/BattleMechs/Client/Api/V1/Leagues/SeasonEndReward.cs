/*
 * Three optional reward amounts as nullable longs; null means that reward was not sent.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Leagues
{
	[ProtoContract]
	public class SeasonEndReward
	{
		[ProtoMember(1)]
		public long? Hard { get; set; }
		[ProtoMember(2)]
		public long? Soft { get; set; }
		[ProtoMember(3)]
		public long? Wp { get; set; }
	}
}
