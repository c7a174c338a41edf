/*
 * Routes a shard buy request: it opens the shards bank popup if any SKU is sellable, else the
 * permanent gacha screen when gacha is available, else it does nothing.
 */
using Game.Core;

namespace Game.Shards
{
	public static class ShardsUtils
	{
		public static void OnShardPurchaseRequested(string shardId)
		{
			var isShardBuyable = PlayerContext.ShardsService.IsShardPurchaseable(shardId);
			if (isShardBuyable)
			{
				GameUI.ShardsBankPopup.Create(shardId);
			}
			else if (GachaAvailabilityUtils.IsGachaAvailable())
			{
				GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.PermanentGacha);
			}
		}
	}
}
