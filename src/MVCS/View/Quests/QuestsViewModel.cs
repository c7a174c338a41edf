/*
 * Holds the quest data the quests screen draws: the raw list, one QuestTabInfo per tab and a
 * shared QuestStatusInfo. Update rebuilds everything from a fetched list and reapplies the current
 * tab; Select then recomputes per-tab badge counts and copies the selected tab's count and limit
 * into QuestStatus. The remaining helpers derive the clan league table and quest limits from
 * MenuContext.QuestsManager and Player data.
 */
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Core;
using Solvovel.App.Utils;
using Solvovel.App.Utils.Extensions;
using MVCS.View.Quests.Clan;

namespace MVCS.View.Quests
{
    public class QuestsViewModel
    {
        public readonly List<QuestInfo> Cache = new Collection<QuestInfo>();
        public readonly List<QuestTabInfo> TabInfo = new List<QuestTabInfo>();
        public readonly QuestStatusInfo QuestStatus = new QuestStatusInfo();

        /// <summary>
        /// Index of TabInfo by tab id, cleared and refilled together with TabInfo so CreateTabInfo
        /// can use Add without duplicates.
        /// </summary>
        private readonly Dictionary<string, QuestTabInfo> _questsByType = new Dictionary<string, QuestTabInfo>();
        private const string TabNamePattern = "quests/tab/{0}";
        /// <summary>
        /// Survives Update, so the chosen tab stays selected across refetches.
        /// </summary>
        private string _selectedTab;

        public string ClanLeague { get { return MenuContext.QuestsManager.ClanLeague; } }
        public List<IdWithLong> ClanLeagueToQuestNumber { get { return Player.CustomParamsData.ClanLeagueToQuestNumber; } }
        public List<ContentItemInfo> ClanLeagueUpdateRewards { get { return MenuContext.QuestsManager.ClanLeagueUpdateRewards; } }

        public void Update(List<QuestInfo> quests)
        {
            _questsByType.Clear();
            TabInfo.Clear();
            Cache.Clear();

            // Status fields are read before tabs are created, since CreateTabInfo copies
            // IsClanMember into each tab.
            QuestStatus.NumAvailableSkips = MenuContext.QuestsManager.FreeSkips;
            QuestStatus.ClanNextUpdateDate = MenuContext.QuestsManager.ClanQuestsUpdateDate;
            QuestStatus.IsClanMember = !string.IsNullOrEmpty(MenuContext.QuestsManager.ClanLeague);
            QuestStatus.IsClanLeagueEnabled = Player.CustomParamsData.ClanLeagueEnabled;

            // BONUS and DAILY tabs always exist; CLAN only when clan quests are enabled and the
            // player meets the minimum level, though a quest tagged CLAN still creates the tab
            // below.
            CreateTabInfo("BONUS");
            CreateTabInfo("DAILY");
            IsCanBeAtClan().May(() => CreateTabInfo("CLAN"));

            foreach (var quest in quests)
            {
                Cache.Add(quest);

                // Quests with no tab are rewritten to DAILY on the quest object itself.
                if (string.IsNullOrEmpty(quest.tab))
                    quest.tab = "DAILY";

                var questTab = quest.tab;

                QuestTabInfo tabInfo;
                // Tab ids match case-sensitively; an unknown id gets a new tab appended after the
                // fixed ones.
                if (!_questsByType.TryGetValue(questTab, out tabInfo))
                    tabInfo = CreateTabInfo(questTab);
                tabInfo.IsSelected = _selectedTab == questTab;
                tabInfo.Items.Add(quest);
                if (MenuContext.QuestsManager.IsModified(quest))
                {
                    tabInfo.ModifiedCount++;
                }
            }
            // Reapplying the selection refreshes QuestStatus for the rebuilt tabs and recounts
            // ModifiedCount.
            _selectedTab.May(Select);
        }

        public void Select(string questType)
        {
            // If no tab has this id, every tab is deselected and QuestStatus keeps its previous
            // tab, count and limit.
            _selectedTab = questType;
            foreach (var tabInfo in TabInfo)
            {
                var selected = tabInfo.TabId == questType;
                
                tabInfo.IsSelected = selected;
                tabInfo.ModifiedCount = tabInfo.Items.SumIt(x => MenuContext.QuestsManager.IsModified(x) ? 1 : 0);

                if (selected)
                {
                    QuestStatus.SelectedTab = questType;
                    QuestStatus.ReceivedQuests = tabInfo.Items.Count;
                    QuestStatus.QuestLimit = GetQuestLimit(questType);
                }
            }
        }

        public List<QuestInfo> GetSelectedTabQuests()
        {
            // Unknown or unset selection yields a fresh empty list rather than null.
            return TabInfo.Find(x => x.TabId == _selectedTab).May(x => x.Items) ?? new List<QuestInfo>();
        }

        public bool IsCanBeAtClan()
        {
            return Player.CustomParamsData.ClanQuestsEnabled &&
                   Player.level >= Player.CustomParamsData.ClanParticipantMinLevel;
        }
        
        public ClanQuestsStatusData GetClanStatusInfo()
        {
            // IsMaxLeague compares against the last entry of the league table, so its order
            // defines the top league.
            return new ClanQuestsStatusData
            {
                IsMaxLeague = ClanLeagueToQuestNumber.Last().id == ClanLeague,
                LeagueQuests = ClanLeagueToQuestNumber.Map(x => new QuestLeagueData
                {
                    IsCurrentLeague = x.id == ClanLeague,
                    LeagueId = x.id,
                    NumQuests = x.value,
                }),
                QuestLimit = QuestStatus.QuestLimit,
                ReceivedQuests = QuestStatus.ReceivedQuests,
                IsClanLeagueEnabled = QuestStatus.IsClanLeagueEnabled,
            };
        }
        
        private QuestTabInfo CreateTabInfo(string tabId)
        {
            var tabInfo = new QuestTabInfo
            {
                TabId = tabId,
                LocalizationKey = string.Format(TabNamePattern, tabId.ToLower()),
                IsClanMember = QuestStatus.IsClanMember,
            };
            TabInfo.Add(tabInfo);
            // Dictionary.Add throws on a repeated id; Update only calls this for ids not yet
            // indexed.
            _questsByType.Add(tabId, tabInfo);
            return tabInfo;
        }

        /// <summary>
        /// -1 marks a tab with no limit, as for BONUS or any unknown tab.
        /// </summary>
        private long GetQuestLimit(string questType)
        {
            switch (questType)
            {
                case "DAILY":
                    return MenuContext.QuestsManager.QuestsCapacity;
                case "CLAN":
                    return GetClanQuestLimit();
                default:
                    return -1L;
            }
        }

        private long GetClanQuestLimit()
        {
            // -1 is also returned when the player's league is not in the table, including when
            // there is no league.
            var questNumber = ClanLeagueToQuestNumber.Find(x => x.id == ClanLeague);
            if (questNumber == null)
            {
                return -1L;
            }
            return questNumber.value;
        }
    }

    /// <summary>
    /// Per-tab data: its quests, badge count of modified quests, selection flag and the
    /// "quests/tab/{id}" localization key.
    /// </summary>
    public class QuestTabInfo
    {
        public readonly List<QuestInfo> Items = new Collection<QuestInfo>();
        public int ModifiedCount;
        public string TabId;
        public bool IsSelected;
        public string LocalizationKey;
        public bool IsClanMember;
    }

    /// <summary>
    /// Shared status object the model mutates in place and passes to the view.
    /// </summary>
    public class QuestStatusInfo : QuestLimitInfo
    {
        public string SelectedTab;
        public int NumAvailableSkips;
        public long ClanNextUpdateDate;
        public bool IsClanMember;
    }
    
    /// <summary>
    /// Counts and league flag shared with the clan status popup data.
    /// </summary>
    public class QuestLimitInfo
    {
        public int ReceivedQuests;
        public long QuestLimit;
        public bool IsClanLeagueEnabled;
    }
}
