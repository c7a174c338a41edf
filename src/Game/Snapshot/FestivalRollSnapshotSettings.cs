/*
 * Festival roll snapshot settings: the chest settings, the bonus info and the prize index.
 */
using BattleMechs.Client.Message.Gacha;

namespace Game.Snapshot
{
	public class FestivalRollSnapshotSettings : SnapshotSettings
	{
		public GachaContainerSettings ChestSettings;
		public PermaGachaBonusSettings BonusInfo;
		public int PrizeIndex;
	}
}
