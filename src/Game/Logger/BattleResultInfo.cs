/*
 * A plain container for everything the client learns about a finished battle; MatchLogger hands
 * one instance to each subscriber of its result events.
 */
namespace Game.Logger
{
    using System.Collections.Generic;
    using BattleMechs.Client.Message;
    using BattleMechs.Client.Message.Battle;
    using BattleMechs.Client.Message.Battle.Event;
    using BattleMechs.Client.Message.Chest;

    public class BattleResultInfo
    {
        public BattleResult Result;

        /// <summary>
        /// This can hold several entries, unlike premium and repair, which each hold a single
        /// reward.
        /// </summary>
        public List<RewardInfo> rewards;

        public RewardInfo premium;

        public RewardInfo repair;

        public QuestList affectedQuests;

        public LeagueResultMessage leagueResult;

        public BattleChestStatusMessage BattleChestStatusMessage;
    }
}
