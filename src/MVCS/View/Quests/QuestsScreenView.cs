/*
 * Screen for the quest list: it turns button and tab clicks into signals for its mediator and
 * draws the quest list, the skip counter, the upper info panel and the empty-list hint from model
 * data. Display rules branch on the selected tab id ("BONUS", "DAILY", "CLAN"), so these strings
 * must match the ids the model builds.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Core;
using Game.Localization;
using GameUI;
using Solvovel.App.Components;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Quests
{
    public class QuestsScreenView : ScreenView
    {
        private const string QuestsBonusQuestDescKey = "quests/bonus_quest_desc";
        private const string QuestlistemptyHintKey = "QuestListEmptyHint";
        public readonly Signal OnSkipInfo = new Signal();
        public readonly Signal OnBack = new Signal();
        public readonly Signal OnFindClan = new Signal();
        public readonly Signal OnClanDetails = new Signal();
        public readonly Signal<string> OnTabChanged = new Signal<string>();

        private WidgetLinks SkipPoints { get { return _.RequireLinks<WidgetLinks>("#skip-points"); } }
        private Button SkipInfoButton { get { return _.GetComponent<Button>("#skip-points#info-button"); }}
        private Button BackButton { get { return _.GetComponent<Button>("#back-button"); } }
        private QuestsUpperInfoPanel UpperInfoPanel { get { return _.RequireLinks<QuestsUpperInfoPanel>("#upper-info-panel"); } }
        private Text NoQuestsText { get { return _.GetComponent<Text>("#empty-text"); } }
        private QuestsTabGroup TabGroup { get { return _.RequireLinks<QuestsTabGroup>("#tab-panel"); } }
        private QuestItemDataGroup QuestList { get { return _.RequireLinks<QuestItemDataGroup>("#quests-data-group"); } }

        protected override void OnRegister()
        {
            base.OnRegister();

            // Every mapping is bound to this view with DisposeWith, so disposing the view ends
            // them; two different buttons both raise OnFindClan.
            BackButton.onClick.MapListener(OnBack.Dispatch).DisposeWith(this);
            SkipInfoButton.onClick.MapListener(OnSkipInfo.Dispatch).DisposeWith(this);
            QuestList.UpgradeClanItem.FindClanButton.onClick.MapListener(OnFindClan.Dispatch).DisposeWith(this);
            QuestList.UpgradeClanItem.DetailsButton.onClick.MapListener(OnClanDetails.Dispatch).DisposeWith(this);
            UpperInfoPanel.ClanStatusPanel.NoClan.Button.onClick.MapListener(OnFindClan.Dispatch).DisposeWith(this);
            UpperInfoPanel.ClanStatusPanel.DisposeWith(this);

            // Two SetupItem passes: the first forwards each tab's selection as OnTabChanged, the
            // second binds the tab item's own disposal to this view.
            TabGroup.SetupItem(x => x.OnSelected.MapListener(OnTabChanged.Dispatch).DisposeWith(this));
            TabGroup.SetupItem(x => x.DisposeWith(this));
        }

        public void UpdateQuests(List<QuestInfo> modelSelectedTabQuests,
            List<ContentItemInfo> clanUpgradeRewards, QuestStatusInfo questStatus)
        {
            QuestList.SetData(modelSelectedTabQuests, clanUpgradeRewards, questStatus.IsClanMember);
            // The empty hint is shown only when the selected tab has no quests; its text is set
            // even when hidden.
            UpdateNoQuestsText(modelSelectedTabQuests.Count > 0, questStatus);
        }

        public void UpdateQuestStatus(QuestStatusInfo data, bool hasNoAdsQuests)
        {
            // Skip points show only off the BONUS tab, when some quest lacks an ad or the
            // quest-progress ad is not visible, with at least one quest received and a
            // non-negative skip count. Example: DAILY, 3 quests, 2 skips, ad visible and no
            // ad-less quest gives hidden.
            var shouldShowSkipPoints = data.SelectedTab != "BONUS";
            shouldShowSkipPoints &= hasNoAdsQuests || !MenuContext.VideoAdStateService.IsVisible(VideoAdInGame.QuestProgress);
            shouldShowSkipPoints &= data.ReceivedQuests > 0;
            shouldShowSkipPoints &= data.NumAvailableSkips >= 0;

            SkipPoints.SetVisible(shouldShowSkipPoints);
            if (shouldShowSkipPoints)
            {
                SkipPoints.Value.TrySetText(data.NumAvailableSkips.ToString());
            }

            UpperInfoPanel.ActivateState(IsUpperPanelAvailable(data), data);
        }

        private bool IsUpperPanelAvailable(QuestStatusInfo data)
        {
            // Upper panel appears on DAILY only with quests received and on CLAN only for clan
            // members; every other tab hides it.
            switch (data.SelectedTab)
            {
                case "DAILY":
                    return data.ReceivedQuests > 0;
                case "CLAN":
                    return data.IsClanMember;
                default:
                    return false;
            }
        }

        public void UpdateBadges(IList<QuestTabInfo> modelTabInfo)
        {
            TabGroup.SetData(modelTabInfo);
        }

        private void UpdateNoQuestsText(bool hasQuests, QuestStatusInfo status)
        {
            NoQuestsText.TrySetActive(!hasQuests);
            NoQuestsText.TrySetText(GetNoQuestText(status));
        }

        private string GetNoQuestText(QuestStatusInfo status)
        {
            switch (status.SelectedTab)
            {
                case "BONUS":
                    return Localization.GetText(QuestsBonusQuestDescKey);
                case "CLAN":
                    // A CLAN tab for a non-member gets an empty hint instead of the generic one.
                    return status.IsClanMember ? Localization.GetText(QuestlistemptyHintKey) : string.Empty;
                default:
                    return Localization.GetText(QuestlistemptyHintKey);
            }
        }
    }
}
