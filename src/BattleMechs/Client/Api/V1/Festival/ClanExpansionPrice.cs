using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Festival
{
	[ProtoContract]
	public class ClanExpansionPrice
	{
	}
}
