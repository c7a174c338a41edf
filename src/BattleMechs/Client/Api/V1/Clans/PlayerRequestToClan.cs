/*
 * A player's own join request: the target Clan, the creation time and the current status.
 */
using System;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class PlayerRequestToClan
	{
		[ProtoMember(1)]
		public Clan Clan { get; set; }
		[ProtoMember(2)]
		public DateTime CreatedAt { get; set; }
		[ProtoMember(3)]
		public ClanMembershipStatus Status { get; set; }
	}
}
