/*
 * Gives the full player profile in one message: currencies, level and experience thresholds,
 * mechs, equipment, upgrades, hangar slots and their next prices, league standing, inbox, shards
 * and chest progress. It derives from AbstractMessage, so any members defined there come along
 * with it.
 */
using BattleMechs.Client.Message.Chest;

namespace BattleMechs.Client.Message
{
    public class FullPlayer : AbstractMessage
    {
        public BattleChestInfoLite BattleChestInfoLite;
        public string CountryFlag;
        public int HangarPresetsCount;
        public Collection<IdWithLong> Shards;
        public int currentLevelThreshold;
        public Collection<DoneUpgrade> doneUpgrades;
        public Collection<Equipment> equipment;
        public int experience;
        public Collection<IdWithLong> festivalMoney;
        public int freeRenames;
        public int hangarSlotsCount;
        public int hardMoney;
        public Collection<string> helpdeskGroups;
        public Collection<InboxMessage> inboxMessages;
        public long influence;
        public int leagueScores;
        public bool leagueSeasonQualified;
        public int level;
        public Collection<MechMessage> mechs;
        public string name;
        /// <summary>
        /// Gives the next hangar slot's price in soft currency here and in hard currency just
        /// below, as separate fields.
        /// </summary>
        public int nextHangarSlotHardCost;
        public int nextHangarSlotSoftCost;
        public int nextLevelThreshold;
        public long nextNDayBonusTime;
        public long premiumUntil;
        public long rpMoney;
        public long softMoney;
        public Collection<StringToString> systems;
        public string tag;
        public int todayWins;
        public Collection<UpgradeResponse> upgrades;
    }
}
