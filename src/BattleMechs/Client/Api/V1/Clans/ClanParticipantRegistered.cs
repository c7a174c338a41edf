/*
 * Carries only the identifier of the player this clan event concerns.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class ClanParticipantRegistered
	{
		[ProtoMember(1)]
		public string PlayerId { get; set; }
	}
}
