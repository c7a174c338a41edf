/*
 * Turns a regular chest status message into one wrapper per chest reward, in message order. Each
 * wrapper carries the same chest summary and time provider. All but the last are flagged to show
 * an arrow.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Chest;
using MVCS.Services.Chests;
using MVCS.View.Chest.Widgets;

namespace MVCS.View.Chest
{
    public class ChestRewardMessageAdapter
    {
        public static Collection<ChestRewardMessageWrapper> Adapt(RegularChestStatusMessage chestStatus,
            IChestTimeProvider timeProvider)
        {
            var wrapperCollection = new Collection<ChestRewardMessageWrapper>();
            var messageCount = chestStatus.ChestRewardMessages.Count;
            // Wrappers are collected in a list first and added to the collection in one AddRange
            // call.
            var rewards = new List<ChestRewardMessageWrapper>();
            for (var i = 0; i < chestStatus.ChestRewardMessages.Count; i++)
            {
                var reward = chestStatus.ChestRewardMessages[i];
                rewards.Add(new ChestRewardMessageWrapper
                {
                    CurrentChestInfoLite = chestStatus.RegularChestInfoLite,
                    Reward = reward,
                    ShowArrow = i < messageCount - 1,
                    TimeProvider = timeProvider
                });
            }
            
            wrapperCollection.AddRange(rewards);

            return wrapperCollection;
        }
    }
}
