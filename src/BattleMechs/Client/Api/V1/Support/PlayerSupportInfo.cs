using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Support
{
	[ProtoContract]
	public class PlayerSupportInfo
	{
	}
}
