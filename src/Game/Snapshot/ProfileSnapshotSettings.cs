/*
 * Profile snapshot settings that carry a preset number, a PlayerViewMessage and a clan
 * PlayerProfile.
 */
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Message;

namespace Game.Snapshot
{
	public class ProfileSnapshotSettings : SnapshotSettings
	{
		public int PresetNumber;
		public PlayerViewMessage ProfileData;
		public PlayerProfile ClanData;
	}
}
