using ProtoBuf;

namespace BattleMechs.Client.Game
{
	[ProtoContract]
	public class ResurrectionProgressionStep
	{
	}
}
