/*
 * Locations available for a duel, grouped by game mode as GameModeLocations entries.
 */
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Matchmaking2;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class DuelLocationConfig
	{
		[ProtoMember(1)]
		public List<GameModeLocations> GameModeLocations { get; set; }
	}
}
