/*
 * Bundles per-player game settings sent as protobuf: mech presets, resurrection prices, the
 * current hard currency and token balances, and spawn cooldowns. ResurrectionConfig and
 * SpawnCooldownConfig are nested protobuf messages.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;
using ProtoBuf;

namespace BattleMechs.Client.Game
{
	[ProtoContract]
	public class PlayerGameInfo
	{
		[ProtoMember(1)]
		public List<Preset> MechsPresets { get; set; }
		[ProtoMember(2)]
		public ResurrectionConfig ResurrectionConfig { get; set; }
		[ProtoMember(3)]
		public long CurrentHardCurrency { get; set; }
		[ProtoMember(4)]
		public long CurrentResurrectionTokens { get; set; }
		[ProtoMember(5)]
		public SpawnCooldownConfig SpawnCooldownConfig { get; set; }
	}
}
