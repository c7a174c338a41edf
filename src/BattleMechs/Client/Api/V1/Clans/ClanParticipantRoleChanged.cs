/*
 * Reports a role change: which player, who made it, the new role identifier, and an Exalt flag
 * that reads false when absent from the message.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class ClanParticipantRoleChanged
	{
		[ProtoMember(1)]
		public string PlayerId { get; set; }
		[ProtoMember(2)]
		public string ResponsibleId { get; set; }
		[ProtoMember(3)]
		public string RoleId { get; set; }
		[ProtoMember(4)]
		public bool Exalt { get; set; }
	}
}
