using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Squads2
{
	/// <summary>
	/// Why an invite was turned down; the subclasses carry the details.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(10, typeof(IncompatibleVersionInviteRejectionReason))]
	public class InviteRejectionReason
	{
	}
}
