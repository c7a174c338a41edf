/*
 * Rejection reason subtype that adds a build version string and a store string.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class IncompatibleVersionInviteRejectionReason : InviteRejectionReason
	{
		[ProtoMember(1)]
		public string BuildVersion { get; set; }
		[ProtoMember(2)]
		public string Store { get; set; }
	}
}
