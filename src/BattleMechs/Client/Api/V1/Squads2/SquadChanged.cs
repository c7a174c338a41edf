/*
 * Notifies the client that the squad with this ID has changed state.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Squads2
{
	[ProtoContract]
	public class SquadChanged
	{
		[ProtoMember(1)]
		public string SquadId { get; set; }
	}
}
