/*
 * Holds the requested squad's state as a single Squad field.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Squads2
{
	[ProtoContract]
	public class GetSquadResponse
	{
		[ProtoMember(1)]
		public Squad State { get; set; }
	}
}
