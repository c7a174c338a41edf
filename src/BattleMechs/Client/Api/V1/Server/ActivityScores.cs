using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Server
{
	[ProtoContract]
	public class ActivityScores
	{
	}
}
