/*
 * Target division together with an integer GamesToChange count.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Leagues
{
	[ProtoContract]
	public class DivisionChange
	{
		[ProtoMember(1)]
		public DivisionInfo TargetDivision { get; set; }
		[ProtoMember(2)]
		public int GamesToChange { get; set; }
	}
}
