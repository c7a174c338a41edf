/*
 * Builds one fixed chest-open reward: a GOLD chest holding 2 of 5. Its current and delta wallet
 * contents are two separate calls to the chest-status generator.
 */
using BattleMechs.Client.Message.Chest;
using Solvovel;

namespace BattleMechs.RestClient.Mock
{
    public class MockWalletUpdateMessageFabric
    {
		public static RegularChestOpenRewardMessage Generate()
        {
			var result = new RegularChestOpenRewardMessage();
			result.RegularChestInfoLite = new RegularChestInfoLite();
			result.RegularChestInfoLite.ChestType = "GOLD";
			result.RegularChestInfoLite.CurrentCount = 2;
			result.RegularChestInfoLite.Capacity = 5;
			// The delta time is the current server time plus a fixed offset, so it moves with the
			// clock on each call.
			result.RegularChestInfoLite.ServerDeltaTime = ServerTimeUtils.currentServerTime + 14400000;
            result.WalletUpdateMessage.CurrentContent = MockChestStatusFabric.GenerateContentItemInfos();
			result.WalletUpdateMessage.ContentDelta = MockChestStatusFabric.GenerateContentItemInfos();
			return result;
		}
	}
}
