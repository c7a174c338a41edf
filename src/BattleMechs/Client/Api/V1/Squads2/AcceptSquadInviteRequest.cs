/*
 * Accepts a squad invite, sending the squad id and an integer Level.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Squads2
{
	[ProtoContract]
	public class AcceptSquadInviteRequest
	{
		[ProtoMember(1)]
		public string SquadId { get; set; }
		[ProtoMember(2)]
		public int Level { get; set; }
	}
}
