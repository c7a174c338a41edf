/*
 * Shows a popup describing clan quest status and a list of leagues with the quest limit for each.
 * Awake roots the link lookup at this transform, and every child accessor uses that lookup, so
 * Awake must run first. SetData fills the status block, picks the hint by whether the league is
 * the maximum, and hands the league entries to a data group that renders one item per entry. The
 * close listener is tied to this window and released in OnDestroy.
 */
using System.Collections.Generic;
using GameUI;
using Solvovel.App.Components;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Components.Links.DataGroup;
using Solvovel.App.Utils;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Quests.Clan
{
    public class ClanQuestsStatusPopup : Window, IItemRenderer<ClanQuestsStatusData>
    {
        public const string PrefabPath = "UI/ClanQuestsStatusPopup";

        /// <summary>
        /// Resolves child components by keys such as "#hint-text" against the root set in Awake.
        /// Each accessor below calls the lookup on every access.
        /// </summary>
        private readonly LinkNode _ = new LinkNode();
        
        public static void Create(ClanQuestsStatusData data)
        {
            ClanQuestsStatusPopup informationPopup = UIUtils.InstantinateElement<ClanQuestsStatusPopup>(PrefabPath);
            informationPopup.ActivateState(data);
        }
        
        private Text StatusHintText { get { return _.GetComponent<Text>("#status-hint-text"); } }
        private Text HintText { get { return _.GetComponent<Text>("#hint-text"); } }
        private Button CloseButton { get { return _.GetComponent<Button>("#closeButton"); } }
        private QuestCountStatus QuestStatus { get { return _.RequireLinks<QuestCountStatus>(LinkNode.RootKey); } }
        private QuestLeagueDataGroup QuestLeagueDataGroup { get { return _.RequireLinks<QuestLeagueDataGroup>("#leagues-data-group"); } }

        protected override void Awake()
        {
            base.Awake();
            
            _.SetRoot(transform);
            
            // Registered with DisposeWith(this) so that DisposeBy in OnDestroy releases it.
            CloseButton.onClick.MapListener(Close).DisposeWith(this);
        }
        
        public void SetData(ClanQuestsStatusData data)
        {
            QuestStatus.SetData(data);
            
            // The maximum league gets the max-level hint; any other league gets the upgrade hint.
            string statusHintLocale = data.IsMaxLeague ? "clan_quests_hint_max_league_level" : "clan_quests_hint_upgrade_league";
            StatusHintText.TrySetText(Game.Localization.Localization.GetText(statusHintLocale, false));
            
            QuestLeagueDataGroup.SetData(data.LeagueQuests);
            
            // The hint text is shown only when the inherited quest limit is positive.
            HintText.TrySetActive(data.QuestLimit > 0);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            
            this.DisposeBy();
        }
    }

    /// <summary>
    /// A data group that renders QuestLeagueData entries with QuestLeagueItem rows.
    /// </summary>
    public class QuestLeagueDataGroup : DataGroup<QuestLeagueData, QuestLeagueDataGroup.QuestLeagueItem>
    {
        public class QuestLeagueItem : WidgetLinks, IItemRenderer<QuestLeagueData>
        {
            private TextLinks Selector { get { return this.RequireLinks<TextLinks>("#player-league-selector"); } }

            protected override void OnInitialize()
            {
                base.OnInitialize();

                // The selector label is written once at initialisation, while SetData only toggles
                // whether the selector is visible.
                Selector.Label.TrySetText(Game.Localization.Localization.GetText("clan_quests_your_league", true));
            }

            public void SetData(QuestLeagueData data)
            {
                Value.TrySetText(Game.Localization.Localization.GetFormattedText("clan_quests_limit_count", data.NumQuests));
                Label.TrySetText(LeagueLocUtils.GetLeagueLocalizationString(data.LeagueId));
                // Only the row for the current league shows the "your league" selector.
                Selector.TrySetVisible(data.IsCurrentLeague);
                ChangeIconById.Change(Icon.gameObject, data.LeagueId, "UNKNOWN");
            }
        }
    }
    

    public class QuestLeagueData 
    {
        public string LeagueId;
        /// <summary>
        /// Shown through the "clan_quests_limit_count" format text.
        /// </summary>
        public long NumQuests;
        public bool IsCurrentLeague;
    }
    
    public class ClanQuestsStatusData : QuestLimitInfo
    {
        public IList<QuestLeagueData> LeagueQuests;
        public bool IsMaxLeague;
    }
}
