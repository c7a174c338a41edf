/*
 * One request to join a clan: who asked, when it was created, and its current
 * ClanMembershipStatus.
 */
using System;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class ClanRequestsOfMembership
	{
		[ProtoMember(1)]
		public Players.Player Requester { get; set; }
		[ProtoMember(2)]
		public DateTime CreatedAt { get; set; }
		[ProtoMember(3)]
		public ClanMembershipStatus Status { get; set; }
	}
}
