using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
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
