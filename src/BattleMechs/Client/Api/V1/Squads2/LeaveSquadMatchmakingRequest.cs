/*
 * Asks the server to stop matchmaking for the squad named by its ID.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Squads2
{
	[ProtoContract]
	public class LeaveSquadMatchmakingRequest
	{
		[ProtoMember(1)]
		public string SquadId { get; set; }
	}
}
