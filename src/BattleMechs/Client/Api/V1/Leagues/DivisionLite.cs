/*
 * Short form of DivisionInfo, keeping only the league and the number.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Leagues
{
	[ProtoContract]
	public class DivisionLite
	{
		[ProtoMember(1)]
		public string League { get; set; }
		[ProtoMember(2)]
		public int Number { get; set; }
	}
}
