/*
 * Holds a float health-percent reset value and a TimeSpan array of per-spawn cooldowns, as
 * protobuf.
 */
using System;
using ProtoBuf;

namespace BattleMechs.Client.Game
{
	[ProtoContract]
	public class SpawnCooldownConfig
	{
		[ProtoMember(1)]
		public float RemainingHealthPercentReset { get; set; }
		[ProtoMember(2)]
		public TimeSpan[] CooldownBySpawnNumber { get; set; }
	}
}
