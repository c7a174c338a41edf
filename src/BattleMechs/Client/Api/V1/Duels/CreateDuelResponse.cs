/*
 * Returns the new duel's id together with its initial Duel state.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class CreateDuelResponse
	{
		[ProtoMember(1)]
		public string DuelId { get; set; }
		[ProtoMember(2)]
		public Duel State { get; set; }
	}
}
