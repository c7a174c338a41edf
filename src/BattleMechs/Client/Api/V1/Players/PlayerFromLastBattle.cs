/*
 * A player met in a recent battle, with their clan data and whether they were a teammate.
 */
using BattleMechs.Client.Message;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Players
{
	[ProtoContract]
	public class PlayerFromLastBattle
	{
		[ProtoMember(1)]
		public Player Player { get; set; }
		[ProtoMember(2)]
		public PlayerClan Clan { get; set; }
		[ProtoMember(3)]
		public bool Teammate { get; set; }
	}
}
