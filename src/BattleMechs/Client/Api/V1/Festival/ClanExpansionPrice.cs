/*
 * One expansion price: a currency code, an integer amount and an Experience value stored as a
 * long.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Festival
{
	[ProtoContract]
	public class ClanExpansionPrice
	{
		[ProtoMember(1)]
		public string Currency { get; set; }
		[ProtoMember(2)]
		public int Price { get; set; }
		[ProtoMember(3)]
		public long Experience { get; set; }
	}
}
