/*
 * Makes the lucky-gacha data group build monopoly item renderers. Each new renderer first gets
 * every registered setup callback, then its root transform, and is added to Items before being
 * returned.
 */
using Scripts.Utils;
using UnityEngine;

namespace MVCS.View.Gacha.Lottery.Widgets {
    public class MonopolyGachaDataGroup : LuckyGachaDataGroup {

        protected override LotteryGachaRewardItem SetupItemInternal(Transform transform) {
            var itemRenderer = new MonopolyGachaItemRenderer();
            _setupers.Foreach(setup => setup(itemRenderer));
            itemRenderer.SetRoot(transform);
            Items.Add(itemRenderer);
            return itemRenderer;
        }
    }
}
