/*
 * An invitation seen from the clan's side: the invited player, who sent it, when, and its
 * ClanMembershipStatus.
 */
using System;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class InviteToClan
	{
		[ProtoMember(1)]
		public Players.Player InvitedPlayer { get; set; }
		[ProtoMember(2)]
		public Players.Player Inviter { get; set; }
		[ProtoMember(3)]
		public DateTime CreatedAt { get; set; }
		[ProtoMember(4)]
		public ClanMembershipStatus Status { get; set; }
	}
}
