/*
 * Public player data: id, name, tag, level, a Facebook id, last online time, league standing,
 * activity scores and online state. PlayerOnlineState reads as Offline, value 0, when it is not
 * sent.
 */
using System;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Server;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Players
{
	[ProtoContract]
	public class Player
	{
		[ProtoMember(1)]
		public string Id { get; set; }
		[ProtoMember(2)]
		public string Name { get; set; }
		[ProtoMember(3)]
		public string Tag { get; set; }
		[ProtoMember(4)]
		public int Level { get; set; }
		[ProtoMember(5)]
		public string FacebookId { get; set; }
		[ProtoMember(6)]
		public DateTime LastOnlineTime { get; set; }
		[ProtoMember(7)]
		public PlayerLeague League { get; set; }
		[ProtoMember(8)]
		public ActivityScores ActivityScores { get; set; }
		[ProtoMember(9)]
		public PlayerOnlineState PlayerOnlineState { get; set; }
	}
}
