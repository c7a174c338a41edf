/*
 * Gives one resurrection step's price in hard currency and in tokens.
 */
using ProtoBuf;

namespace BattleMechs.Client.Game
{
	[ProtoContract]
	public class ResurrectionProgressionStep
	{
		[ProtoMember(1)]
		public long PriceInHard { get; set; }
		[ProtoMember(2)]
		public long PriceInToken { get; set; }
	}
}
