/*
 * Full-screen reward effect for a chest. Each Show overload loads the battle or regular prefab,
 * sets the league icon and returns a promise. When the effect's hidden event fires, the popup
 * raises AnimationFinished; its mediator then closes the window. Hiding resolves the Finished
 * promise, so callers can chain on the end of the effect.
 */
using RSG;
using BattleMechs.Client.Message.Chest;
using Game;
using GameUI;
using Game.Core;
using MVCS.View.Chest.Widgets;
using strange.extensions.signal.impl;
using UnityEngine;

namespace MVCS.View.Chest
{
    public class ChestRewardEffectPopup : WindowView
    {
        private const string BattleChestPath = "UI/Popups/BattleChestRewardDetailEffect";
        private const string RegularChestPath = "UI/Popups/RegularChestRewardDetailEffect";

        public readonly Signal AnimationFinished = new Signal();
        /// <summary>
        /// Callers get this from Show. It resolves in OnHide, after the window is hidden rather
        /// than when the animation ends.
        /// </summary>
        public readonly Promise Finished = new Promise();

        [SerializeField] private PersistentEvent _chestEffectHiddenEvent;
        [SerializeField] private LeagueIcon _leagueIcon;

        public static IPromise Show(BattleChestRewardMessage reward)
        {
            var popup = UIUtils.InstantinateElement(BattleChestPath).GetComponent<ChestRewardEffectPopup>();
            // The battle variant sets the icon from the league alone; the regular variant also
            // passes the division.
            popup._leagueIcon.SetDivision(reward.LeagueType);
            return popup.Finished;
        }
        
        public static IPromise Show(ChestRewardMessageWrapper reward)
        {
            var popup = UIUtils.InstantinateElement(RegularChestPath).GetComponent<ChestRewardEffectPopup>();
            popup._leagueIcon.SetDivision(reward.Reward.LeagueType, reward.Reward.LeagueDivision);
            return popup.Finished;
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            // Only turns the hidden event into a signal; closing is left to
            // ChestRewardEffectMediator.
            _chestEffectHiddenEvent.Dispatched += SendAnimationFinished;
        }

        protected override void OnRemove()
        {
            _chestEffectHiddenEvent.Dispatched -= SendAnimationFinished;
            base.OnRemove();
        }

        private void SendAnimationFinished()
        {
            AnimationFinished.Dispatch();
        }

        public override void OnShow()
        {
            base.OnShow();

            UISoundsController.instance.PlaySound(UISounds.RewardRare);
        }

        public override void OnHide()
        {
            base.OnHide();
            Finished.Resolve();
        }
    }
}
