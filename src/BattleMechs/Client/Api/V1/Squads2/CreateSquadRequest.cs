/*
 * Creates a squad; the only field sent is an integer Level.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Squads2
{
	[ProtoContract]
	public class CreateSquadRequest
	{
		[ProtoMember(1)]
		public int Level { get; set; }
	}
}
