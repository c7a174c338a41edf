/*
 * Asks the server to remove one player, by ID, from the given squad.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Squads2
{
	[ProtoContract]
	public class KickSquadMemberRequest
	{
		[ProtoMember(1)]
		public string SquadId { get; set; }
		[ProtoMember(2)]
		public string PlayerId { get; set; }
	}
}
