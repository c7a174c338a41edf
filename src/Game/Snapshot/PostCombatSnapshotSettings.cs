/*
 * Post-combat snapshot settings that carry loaded player profiles keyed by string.
 */
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Clans;

namespace Game.Snapshot
{
	public class PostCombatSnapshotSettings : SnapshotSettings
	{
		public Dictionary<string, PlayerProfile> LoadedProfiles;
	}
}
