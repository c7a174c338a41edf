/*
 * Final battle chest popup that lists rewards, grouping all shard rewards into one item, and plays
 * show and hide animations around its lifetime. Create stores the rewards and hide callback,
 * OnShow sets the lookup root, spawns the animated background and fills texts and the reward list.
 * Close only starts the hide animation; OnHided later runs the callback and performs the real base
 * close.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Localization;
using MVCS.View.Chest.Widgets;
using Solvovel.App.Utils;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Components;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Utils;

namespace GameUI
{
    public class FinalBattleChestPopup : Window
    {
        [Header("Animations")]
        [SerializeField]
        private Animator _anim;

        [Header("FX")]
        [SerializeField]
        private GameObject _animatedPrefab;

        [SerializeField]
        private GameObject _bg;

        [SerializeField] 
        private Transform _bgRoot;

        private string _descriptionText;

        /// <summary>
        /// Each property below resolves its element by key on every access, so SetRoot must have
        /// run first.
        /// </summary>
        private readonly LinkNode _ = new LinkNode();

        private UnityEngine.UI.Text Title
        {
            get { return _.GetComponent<UnityEngine.UI.Text>("#title"); }
        }

        private UnityEngine.UI.Text RewardText
        {
            get { return _.GetComponent<UnityEngine.UI.Text>("#rewardText"); }
        }

        private RewardsDataGroup RewardsDataGroup
        {
            get { return _.RequireLinks<RewardsDataGroup>("#chestRewardDataGroup"); }
        }

        private ButtonLinks ConfirmButton
        {
            get { return _.RequireLinks<ButtonLinks>("#confirmButton"); }
        }

        /// <summary>
        /// Starts empty so UpdateReward works even when Create did not supply rewards.
        /// </summary>
        private Collection<ContentItemInfo> _rewards = new Collection<ContentItemInfo>();

        private Action _onHideAction;

        private const string FinishMessageKey = "battle_chests/finish_message";

        private const string FinishRewardKey = "battle_chests/finish_reward_message";

        private const string OnceAgainKey = "battle_chests/once_more_button";

        private const string PrefabPath = "UI/Popups/FinalBattleChestPopup";

        public static FinalBattleChestPopup Create(Collection<ContentItemInfo> rewards, Action onHide)
        {
            FinalBattleChestPopup componenet =
                UIUtils.InstantinateElement(PrefabPath).GetComponent
                    <FinalBattleChestPopup>();

            componenet._rewards = rewards;
            componenet._onHideAction = onHide;

            return componenet;
        }

        public override void OnShow()
        {
            base.OnShow();

            SetRoot();
            // A new background instance is spawned on every show and replaces the field's previous
            // value.
            _bg = Instantiate(_animatedPrefab);
            PlayShowAnimation();

            Title.TrySetText(Localization.GetText(FinishMessageKey));
            RewardText.TrySetText(Localization.GetText(FinishRewardKey, false));
            // The confirm button is labelled with the once-more text.
            ConfirmButton.Label.TrySetText(Localization.GetText(OnceAgainKey));

            // Each reward renderer is tied to this popup with DisposeWith.
            RewardsDataGroup.SetupItem(SetupRewardItem);

            UpdateReward();

            UISoundsController.instance.PlaySound(UISounds.RewardRare);
        }

        public override void Close()
        {
            // The window stays open here; base.Close is reached only through OnHided.
            PlayHideAnimation();
        }

        private void SetupRewardItem(RewardsItemRenderer rewardsItemRenderer)
        {
            rewardsItemRenderer.DisposeWith(this);
        }

        private void UpdateReward()
        {
            // Every SHARD entry collapses into one aggregated item whose value is the sum of
            // the shard amounts; e.g. 3 shards plus 2 others give 3 items.
            List<ContentItemInfo> rewardsWithShards = new List<ContentItemInfo>();
            int shardCount = 0;
            foreach (ContentItemInfo item in _rewards)
            {
                if (item.Type == "SHARD")
                {
                    shardCount += (int) item.Value;
                }
                else
                {
                    rewardsWithShards.Add(item);
                }
            }

            // The aggregated shard item is added after the other rewards and only when the total
            // is positive.
            if (shardCount > 0)
            {
                rewardsWithShards.Add(new ContentItemInfo
                {
                    Id = "AggregatedShards",
                    Type = "SHARD",
                    Value = shardCount
                });
            }

            RewardsDataGroup.SetData(rewardsWithShards);
        }

        private void SetRoot()
        {
            // The root is set only once, so repeated shows reuse it.
            if (_.Root == null)
            {
                _.SetRoot(gameObject.transform);
            }
        }

        private void PlayShowAnimation()
        {
            _anim.SetTrigger("Show");
            // Parenting with worldPositionStays false keeps the background's local layout under
            // _bgRoot.
            _bg.transform.SetParent(_bgRoot, false);
        }

        /// <summary>
        /// Public so it can be called when the hide animation finishes; it invokes the hide
        /// callback before closing the window.
        /// </summary>
        public void OnHided()
        {
            _onHideAction.SafeInvoke();
            base.Close();
        }

        private void PlayHideAnimation()
        {
            _anim.SetTrigger("Hide");
        }
    }
}
