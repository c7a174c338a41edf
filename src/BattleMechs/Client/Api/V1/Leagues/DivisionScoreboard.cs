using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Leagues
{
	[ProtoContract]
	public class DivisionScoreboard
	{
	}
}
