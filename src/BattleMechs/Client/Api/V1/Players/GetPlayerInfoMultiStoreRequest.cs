using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Players
{
	[ProtoContract]
	public class GetPlayerInfoMultiStoreRequest
	{
	}
}
