/*
 * Reports a player's request state as a raw int rather than an enum.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class ClanRequestStateChanged
	{
		[ProtoMember(1)]
		public string PlayerId { get; set; }
		[ProtoMember(2)]
		public int State { get; set; }
	}
}
