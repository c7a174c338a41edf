/*
 * Answers the chest resource interface with locally generated messages after a delay. Each of the
 * three implemented calls waits on a one-second coroutine turned into a promise, then resolves a
 * message built by the generator classes in this namespace. The cheat, ad-skip, honor-reward and
 * ad-upgrade calls throw NotImplementedException.
 */
using System.Collections;
using BattleMechs.Client;
using UnityEngine;
using RSG;
using Solvovel.App.Utils;
using BattleMechs.Client.Message.Chest;

namespace BattleMechs.RestClient.Mock
{
	public class MockChestResource : IChestResource
    {
		public IPromise<RegularChestStatusMessage> GetChestStatus()
        {
			return Async().Then(() => {
				var result = MockChestStatusFabric.Generate();
				return Promise<RegularChestStatusMessage>.Resolved(result);
			});
		}

		public IPromise<RegularChestOpenRewardMessage> OpenChests()
        {
			// The open-chests result comes from the wallet-update generator, not the chest-status
			// generator used by the other two calls.
			return Async().Then<RegularChestOpenRewardMessage>(() => {
				var result = MockWalletUpdateMessageFabric.Generate();
				return Promise<RegularChestOpenRewardMessage>.Resolved(result);
			});
		}

		public IPromise<WalletUpdateMessage> CheatChestAdd() => throw new System.NotImplementedException();

        public IPromise<RegularChestInfoLite> SkipByAd(VideoAdInGame placement) => throw new System.NotImplementedException();

        /// <summary>
        /// Wraps the Wait enumerator as a promise, so the generated result is only produced once
        /// the wait ends.
        /// </summary>
        private IPromise Async(float waitTime = 1.0f)
        {
			return Wait(waitTime).AsPromise();
		}

		private IEnumerator Wait(float waitTime)
        {
			// WaitForSeconds runs on scaled time, so a time scale of zero holds every pending call
			// here indefinitely.
			yield return new WaitForSeconds(waitTime);
		}

        public IPromise<BattleChestStatusMessage> GetBattleChestStatus()
        {
            return Async().Then(() => 
            {
                var result = MockChestStatusFabric.GenerateBattleChests();
                return Promise<BattleChestStatusMessage>.Resolved(result);
            });
        }

        public IPromise<BattleChestStatusMessage> GetHonorRewards() => throw new System.NotImplementedException();
        public IPromise<string> UpgradeRewardByAd(string chestId, VideoAdInGame placement) => throw new System.NotImplementedException();
    }
}
