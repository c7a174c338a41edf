/*
 * Pairs a player with clan-specific data: the role as a string identifier, the CreatedAt time, the
 * player's clan score and activity scores.
 */
using System;
using BattleMechs.Client.Api.V1.Server;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class ClanParticipant
	{
		[ProtoMember(1)]
		public Players.Player Player { get; set; }
		[ProtoMember(2)]
		public string RoleId { get; set; }
		[ProtoMember(3)]
		public DateTime CreatedAt { get; set; }
		[ProtoMember(4)]
		public long Score { get; set; }
		[ProtoMember(5)]
		public ActivityScores ActivityScores { get; set; }
	}
}
