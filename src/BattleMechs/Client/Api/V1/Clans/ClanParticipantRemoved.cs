/*
 * Event carrying the removed player's identifier and the identifier of the player responsible.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class ClanParticipantRemoved
	{
		[ProtoMember(1)]
		public string PlayerId { get; set; }
		[ProtoMember(2)]
		public string ResponsibleId { get; set; }
	}
}
