/*
 * Couples a player with their clan data in a single message.
 */
using BattleMechs.Client.Message;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class PlayerProfile
	{
		[ProtoMember(1)]
		public Players.Player Player { get; set; }
		[ProtoMember(2)]
		public PlayerClan Clan { get; set; }
	}
}
