/*
 * Builds the visible quest list. Each SetData call discards every existing row and instantiates a
 * fresh prefab per quest. The prefab is picked from a quest's labels, with a tutorial check taking
 * priority. The three-argument SetData first rebuilds the rows, which hides the clan-upgrade
 * block. It then hands the clan rewards and membership to that block, so it ends up configured and
 * ordered after the rows. The nested QuestUpgradeClanItem fills a reward subgroup and switches its
 * buttons and text by clan membership.
 */
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Core;
using Game.Localization;
using GameUI;
using GameUI.UI_3._0.CommonLinks;
using Solvovel.App.Components;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Components.Links.DataGroup;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using UnityEngine.UI;
using UnityEngine;
using Zenject;

namespace MVCS.View.Quests
{
    public class QuestItemDataGroup : DataGroupBase<QuestInfo, BaseQuestListElement>
    {
        /// <summary>
        /// Maps a quest label to the Resources path of its row prefab. Every value that
        /// ResolveQuestType returns is a key here, so CreateNewItem's lookup finds an entry.
        /// </summary>
        private static readonly Dictionary<string, string> ItemPrefabs = new Dictionary<string, string>
        {
            {"TUTORIAL", "UI/ListElements/TutorialQuestListElement"},
            {"LINK_FB", "UI/ListElements/FacebookQuestListElement"},
            {"BIRTHDAY_QUEST", "UI/ListElements/FestivalQuestListElement"},
            {"DREAM_SQUAD", "UI/ListElements/DreamSquadQuestListElement"},
            {"PAYMENT_QUEST", "UI/ListElements/PaymentQuestListElement"},
            {"YOUTUBE_QUEST", "UI/ListElements/YouTubeQuestListElement"},
            {"DEFAULT", "UI/ListElements/CommonQuestListElement"}
        };

        /// <summary>
        /// Snapshot of the keys in dictionary enumeration order; ResolveQuestType's Find returns
        /// the first key in this order that matches.
        /// </summary>
        private readonly List<string> _questTypes = new List<string>(ItemPrefabs.Keys);

        public QuestUpgradeClanItem UpgradeClanItem
        {
            get { return RequireLinks<QuestUpgradeClanItem>("#clan-league-upgrade-info"); }
        }

        protected override void InitializeItemViewBase()
        {
        }

        public void SetData(List<QuestInfo> modelSelectedTabQuests,
                            List<ContentItemInfo> clanUpgradeRewards,
                            bool isClanMember)
        {
            // Order matters: the overload below hides UpgradeClanItem, and UpdateClanRewards must
            // run after it to set its state and move it behind the rows.
            SetData(modelSelectedTabQuests);
            UpdateClanRewards(clanUpgradeRewards, isClanMember);
        }

        public override void SetData(IList<QuestInfo> data)
        {
            // The incoming list is copied into _data rather than kept, so later changes to the
            // caller's list don't reach it.
            _data.Clear();
            _data.AddRange(data);

            // No rows are reused: all old rows are destroyed and Items is emptied, so each refresh
            // costs one instantiation per quest.
            Items.ForEach(x => Object.Destroy(x.gameObject));
            Items.Clear();

            for (int i = 0; i < data.Count; i++)
            {
                var itemType = ResolveQuestType(data[i]);
                var item = CreateNewItem(i, itemType);
                item.SetData(data[i]);
                item.SetVisible(true);
            }

            UpgradeClanItem.SetVisible(false);
        }

        private void UpdateClanRewards(List<ContentItemInfo> rewards, bool isClanMember)
        {
            // An empty reward list is turned into null before it reaches ActivateState, so empty
            // and null are treated the same.
            rewards = rewards.IsNullOrEmpty() ? null : rewards;
            UpgradeClanItem.ActivateState(rewards);
            // Runs after the rows are recreated, so newly created siblings don't end up after the
            // clan block.
            UpgradeClanItem.Root.SetAsLastSibling();
            UpgradeClanItem.UpdateClanMembership(isClanMember);
        }

        private string ResolveQuestType(QuestInfo info)
        {
            // The tutorial check wins over any label, so a tutorial quest that also carries
            // "PAYMENT_QUEST" still gets the tutorial prefab.
            if (MenuContext.QuestsManager.hasTutorial(info)) return "TUTORIAL";

            // With labels holding "DREAM_SQUAD" and "PAYMENT_QUEST", the result is whichever of
            // the two comes first in _questTypes; with no matching label it falls back to
            // "DEFAULT".
            return _questTypes.Find(x => info.labels.IndexOf(x) != -1) ?? "DEFAULT";
        }

        private BaseQuestListElement CreateNewItem(int itemIndex, string itemType)
        {
            var item = UIUtils.InstantinateElement(ItemPrefabs[itemType]);
            // Passing false keeps the prefab's local position and scale instead of preserving its
            // world placement under the new parent.
            item.transform.SetParent(ContentRoot.transform, false);
            item.name = "item" + itemIndex;

            var itemRenderer = item.GetComponent<BaseQuestListElement>();
            // Every registered setup callback runs on the new row before it is added to Items;
            // SetData then fills it.
            _setupers.Foreach(setup => setup(itemRenderer));
            Items.Add(itemRenderer);
            return itemRenderer;
        }

        public class QuestUpgradeClanItem : TextLinks, IItemRenderer<List<ContentItemInfo>>
        {
            public Button FindClanButton
            {
                get { return GetComponent<Button>("#find-clan-button"); }
            }

            public Button DetailsButton
            {
                get { return GetComponent<Button>("#details-button"); }
            }

            private ClanRewardsDataGroup Rewards
            {
                get { return RequireLinks<ClanRewardsDataGroup>("#clan-rewards"); }
            }

            public void SetData(List<ContentItemInfo> data)
            {
                Rewards.SetData(data);
            }

            /// <summary>
            /// The two buttons are mutually exclusive: members see details, non-members see the
            /// find-clan button, and the label text key is switched to match.
            /// </summary>
            public void UpdateClanMembership(bool isClanMember)
            {
                DetailsButton.TrySetActive(isClanMember);
                FindClanButton.TrySetActive(!isClanMember);
                var key = isClanMember ? "quests/clan/upgrade_league" : "quests/clan/no_clan_desc";
                Label.TrySetText(Localization.GetText(key, false));
            }

            private class ClanRewardsDataGroup : DataGroup<ContentItemInfo, ClanRewardItem>
            {
            }

            private class ClanRewardItem : LinkNode, IItemRenderer<ContentItemInfo>
            {
                private ContentItemInfoRenderer Content
                {
                    get { return RequireLinks<ContentItemInfoRenderer>("#content"); }
                }

                public void SetData(ContentItemInfo data)
                {
                    Content.ActivateState(data);
                }
            }
        }
    }
}
