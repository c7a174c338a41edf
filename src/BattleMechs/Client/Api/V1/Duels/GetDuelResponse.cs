/*
 * Duel state reply; include tag 10 lets a JoinDuelResponse travel as this type.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	[ProtoInclude(10, typeof(JoinDuelResponse))]
	public class GetDuelResponse
	{
		[ProtoMember(1)]
		public Duel State { get; set; }
	}
}
