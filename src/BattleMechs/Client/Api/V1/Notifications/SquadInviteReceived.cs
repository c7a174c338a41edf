using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Notifications
{
	[ProtoContract]
	public class SquadInviteReceived
	{
	}
}
