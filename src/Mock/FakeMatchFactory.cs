/*
 * Builds FakeMatchInfo objects, filled with random numbers, that stand in for real match results.
 * The public Create methods run through CreateMatchTypedInternal, which picks a random
 * BattleResult and then either only a stub (not loaded) or a stub plus a generated
 * BattleResultMessage (loaded), and finally sets the matchmaking and match type. The Apply methods
 * act on an existing match: they generate fresh results and raise its intermediate or final result
 * events, raise its error event, or attach league data. Results from a real server message can be
 * wrapped with CreateFromResult, and FillBattleResultInfo turns any BattleResultMessage into the
 * BattleResultInfo that the events carry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;
using Game.Core;
using Game.Logger;
using Game.Match;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Battle;
using BattleMechs.Client.Message.Battle.Event;
using BattleMechs.Client.Message.Meta;
using BattleMechs.Client.Message.Room;
using BattleMechs.RestClient.Mock;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Message.battle.League;

namespace Mock
{
    public static class FakeMatchFactory
    {
        #region constants

        private const string FakeMatchPrefixId = "fake_";
        /// <summary>
        /// Team id given to the local player and to five teammates; the opponents use team "2".
        /// </summary>
        private const string PlayerTeamId = "1";

        #endregion


        public static FakeMatchInfo Create(IMatchInfo info)
        {
            if (info == null)
                return null;
            // TimeCreated is set to now rather than copied; every other listed field comes from
            // the source.
            var match = new FakeMatchInfo {
                TimeCreated = DateTime.Now,
                battleId = info.battleId,
                battleCompleted = info.battleCompleted,
                battleResult = info.battleResult,
                playerId = info.playerId,
                playerTeamId = info.playerTeamId,
                MmType = info.MmType,
                MatchType = info.MatchType,
                log = info.log,
                matchResult = info.matchResult,
            };
            // Actors are copied through AddActor, which removes any earlier entry with the same id
            // before adding, so each id appears once.
            if (info.actorsNames != null)
                foreach (var ap in info.actorsNames)
                    match.AddActor(ap.Key, ap.Value);
            
            return match;
        }


        public static FakeMatchInfo CreateDomination(bool loaded)
        {
            // Domination and the duel default both use MatchType.KOH, while the KotH variants use
            // KingOfTheHill.
            return CreateMatchTypedInternal(loaded, RandomFakeMatchId, MatchMakingType.Regular, MatchType.KOH);
        }


        public static FakeMatchInfo CreateTDM(bool loaded)
        {
            return CreateMatchTypedInternal(loaded, RandomFakeMatchId, MatchMakingType.Regular, MatchType.TDM);
        }


        public static FakeMatchInfo CreateKotH(bool loaded)
        {
            return CreateMatchTypedInternal(loaded, RandomFakeMatchId, MatchMakingType.Regular, MatchType.KingOfTheHill);
        }


        public static FakeMatchInfo CreateDuel(bool loaded)
        {
            return CreateMatchTypedInternal(loaded, RandomFakeMatchId, MatchMakingType.Duel, MatchType.KOH);
        }


        public static FakeMatchInfo CreateDuelTDM(bool loaded)
        {
            return CreateMatchTypedInternal(loaded, RandomFakeMatchId, MatchMakingType.Duel, MatchType.TDM);
        }


        public static FakeMatchInfo CreateDuelKotH(bool loaded)
        {
            return CreateMatchTypedInternal(loaded, RandomFakeMatchId, MatchMakingType.Duel, MatchType.KingOfTheHill);
        }


        /// <summary>
        /// Only raises the match's error event; no match data changes.
        /// </summary>
        public static void ApplyError(FakeMatchInfo fakeMatch)
        {
            fakeMatch.OnBattleResultErrorEvent();
        }


        public static void ApplyIntermediateResult(FakeMatchInfo fakeMatch)
        {
            // Unity's integer Random.Range excludes the upper bound, so the cast gives one of the
            // enum values 0, 1 or 2.
            var result = (BattleResult) UnityEngine.Random.Range(0, 3);
            // Replaces matchResult and battleResult before the event fires, so handlers see the
            // new data.
            CreateMatchResult(fakeMatch, result);
            fakeMatch.OnBattleIntermediateResultEvent(fakeMatch.battleResult);
        }


        public static void ApplyFinalResult(FakeMatchInfo fakeMatch)
        {
            var result = (BattleResult) UnityEngine.Random.Range(0, 3);
            CreateMatchResult(fakeMatch, result);
            fakeMatch.OnBattleResultRecievedEvent(fakeMatch.battleResult);
        }


        /// <summary>
        /// Requires a non-null matchResult, which only a loaded match or one built from a result
        /// has; the league message gets empty division entries and a random GamesToChange between 1
        /// and 9.
        /// </summary>
        public static void ApplyLeague(FakeMatchInfo match)
        {
            match.matchResult.League = new LeagueResultMessage();
            match.matchResult.League.ChangeDivision = new ChangeDivisionAction();
            match.matchResult.League.Transition = new TransitionMessage();
            match.matchResult.League.Transition.To = new TransitionEntryMessage();
            match.matchResult.League.Transition.To.Division = new DivisionInfo();
            match.matchResult.League.Transition.From = new TransitionEntryMessage();
            match.matchResult.League.Transition.From.Division = new DivisionInfo();
            match.matchResult.League.ChangeDivision.GamesToChange = UnityEngine.Random.Range(1, 10);
        }


        public static FakeMatchInfo CreateFromResult(string battleId, BattleResultMessage message, BattleResult result, GameMode mode)
        {
            var match = CreateStub(battleId, Player.id, PlayerTeamId);
            match.battleResult = FillBattleResultInfo(message, result);
            match.matchResult = message;
            match.MmType = MatchMakingType.Regular;
            // Both DM and BR map to MatchType.DM, and any mode not listed falls back to KOH.
            switch (mode)
            {
                case GameMode.DM:
                case GameMode.BR:
                    match.MatchType = MatchType.DM;
                    break;
                case GameMode.TDM:
                    match.MatchType = MatchType.TDM;
                    break;
                case GameMode.KOTH:
                    match.MatchType = MatchType.KingOfTheHill;
                    break;
                default:
                    match.MatchType = MatchType.KOH;
                    break;
            }
            return match;
        }


        public static FakeMatchInfo CreateFromResult(string battleId, BattleResultMessage message, BattleResult result)
        {
            // Builds a DM match.
            return CreateFromResult(battleId, message, result, GameMode.DM);
        }


        private static FakeMatchInfo CreateLoading(string battleId)
        {
            // A not-loaded match keeps matchResult and battleResult null while battleCompleted
            // stays true.
            return CreateStub(battleId, Player.id, PlayerTeamId);
        }


        private static FakeMatchInfo CreatePlain(string battleId, BattleResult result)
        {
            var match = CreateStub(battleId, Player.id, PlayerTeamId);
            CreateMatchResult(match, result);
            return match;
        }


        private static FakeMatchInfo CreateMatchTypedInternal(bool loaded, string battleId, MatchMakingType mmType, MatchType type)
        {
            var res = CreateMatchWithRandomResult(loaded, battleId);
            res.MmType = mmType;
            res.MatchType = type;
            return res;
        }


        private static string RandomFakeMatchId
        {
            get
            {
                // The upper bound is excluded, so ids run from "fake_1000" to "fake_99999";
                // duplicates are possible because nothing checks earlier ids.
                int value = UnityEngine.Random.Range(1000, 100000);
                return FakeMatchPrefixId + value;
            }
        }


        private static FakeMatchInfo CreateMatchInternal(bool loaded, string battleId, BattleResult result)
        {
            // loaded decides whether result data exists at all; the chosen result is unused when
            // loaded is false.
            return loaded
                       ? CreatePlain(battleId, result)
                       : CreateLoading(battleId);
        }


        private static FakeMatchInfo CreateMatchWithRandomResult(bool loaded, string battleId)
        {
            var result = (BattleResult) UnityEngine.Random.Range(0, 3);
            return CreateMatchInternal(loaded, battleId, result);
        }


        private static FakeMatchInfo CreateStub(string battleId, string playerId, string playerTeamId)
        {
            // Every match starts with MatchType.Unknown and Regular matchmaking, which callers
            // overwrite, and with an empty BattleLog.
            var match = new FakeMatchInfo
                        {
                            TimeCreated = DateTime.Now,
                            battleId = battleId,
                            battleCompleted = true,
                            battleResult = null,
                            playerId = playerId,
                            playerTeamId = playerTeamId,
                            MmType = MatchMakingType.Regular,
                            MatchType = MatchType.Unknown,
                            log = new BattleLog(),
                            matchResult = null
                        };
            return match;
        }


        private static void CreateMatchResult(FakeMatchInfo fakeMatch, BattleResult result)
        {
            // Counts and scores are random each call; rewards and scores start as empty
            // collections so the lines below can add to them.
            fakeMatch.matchResult = new BattleResultMessage {
                complete = true,
                rewards = new List<Reward>(),
                scores = new Collection<ScoreLineMessage>(),
                ownScores = UnityEngine.Random.Range(0, 10),
                TeamScores = new[] {UnityEngine.Random.Range(0, 10), UnityEngine.Random.Range(0, 10)},
                repair = CreateReward("trophy"),
                BattleChestStatusMessage = MockChestStatusFabric.GenerateBattleChests()
            };
            fakeMatch.matchResult.rewards.Add(CreateReward("trophy"));
            fakeMatch.matchResult.rewards.Add(CreateReward("clan"));
            fakeMatch.matchResult.rewards.Add(CreateReward("second_day_win"));
            fakeMatch.matchResult.rewards.Add(CreateReward("third_day_win"));
            fakeMatch.matchResult.rewards.Add(CreateReward("VIDEO_AD_REWARD"));
            fakeMatch.matchResult.rewards.Add(CreateReward("PREMIUM_VIDEO_AD_REWARD"));
            //player scores
            fakeMatch.matchResult.scores.Add(CreateScore(fakeMatch, Player.id, PlayerTeamId));
            fakeMatch.matchResult.scores.Add(CreateScore(fakeMatch, "11", PlayerTeamId));
            fakeMatch.matchResult.scores.Add(CreateScore(fakeMatch, "12", PlayerTeamId));
            fakeMatch.matchResult.scores.Add(CreateScore(fakeMatch, "13", PlayerTeamId));
            fakeMatch.matchResult.scores.Add(CreateScore(fakeMatch, "14", PlayerTeamId));
            fakeMatch.matchResult.scores.Add(CreateScore(fakeMatch, "15", PlayerTeamId));
            //opponent scores
            fakeMatch.matchResult.scores.Add(CreateScore(fakeMatch, "21", "2"));
            fakeMatch.matchResult.scores.Add(CreateScore(fakeMatch, "22", "2"));
            fakeMatch.matchResult.scores.Add(CreateScore(fakeMatch, "23", "2"));
            fakeMatch.matchResult.scores.Add(CreateScore(fakeMatch, "24", "2"));
            fakeMatch.matchResult.scores.Add(CreateScore(fakeMatch, "25", "2"));
            fakeMatch.matchResult.scores.Add(CreateScore(fakeMatch, "26", "2"));

            // Built last so that it wraps the rewards list filled above.
            fakeMatch.battleResult = FillBattleResultInfo(fakeMatch.matchResult, result);
        }


        private static ScoreLineMessage CreateScore(FakeMatchInfo info, string playerId, string teamId)
        {
            // AddActor replaces any earlier entry with this id, so building results twice does not
            // duplicate actors.
            info.AddActor(playerId, teamId);
            var score = new ScoreLineMessage {
                CaptureScores = UnityEngine.Random.Range(0, 10000),
                capturedPoints = UnityEngine.Random.Range(0, 10),
                damage = UnityEngine.Random.Range(0, 10000),
                deaths = UnityEngine.Random.Range(0, 10),
                exp = UnityEngine.Random.Range(0, 1000),
                hard = UnityEngine.Random.Range(0, 10),
                kills = UnityEngine.Random.Range(0, 10),
                playerId = playerId,
                teamId = teamId,
                money = new Collection<IdWithLong>
                        {
                            new IdWithLong
                            {
                                value = UnityEngine.Random.Range(0, 10),
                                id = "SOFT"
                            }
                        }
            };
            return score;
        }


        private static Reward CreateReward(string rewardType)
        {
            var reward = new Reward {
                count = UnityEngine.Random.Range(1, 10),
                expAmount = UnityEngine.Random.Range(1, 10),
                expMultiplier = UnityEngine.Random.Range(1, 10),
                hardAmount = UnityEngine.Random.Range(1, 10),
                mechId = Player.garage.GetMechsFullInfos()[0].Id,
                money = new Collection<IdWithLong> {Capacity = UnityEngine.Random.Range(1, 10)},
                rewardType = rewardType,
                softAmount = UnityEngine.Random.Range(1, 10),
                softMultiplier = UnityEngine.Random.Range(1, 10),
            };
            return reward;
        }


        public static BattleResultInfo FillBattleResultInfo(BattleResultMessage battleResult, BattleResult result)
        {
            var ret = new BattleResultInfo {rewards = new List<RewardInfo>(), Result = result};
            // Requires a non-null rewards list; each reward is wrapped and run through
            // UpdateRewardActionsCount.
            foreach (var r in battleResult.rewards)
                ret.rewards.Add(UpdateRewardActionsCount(new RewardInfo {serverRewardInfo = r}));
            // Premium is set only when the message has one, but repair is always wrapped, even
            // when the message's repair is null.
            if (battleResult.availablePremium != null)
                ret.premium = new RewardInfo {serverRewardInfo = battleResult.availablePremium};
            ret.repair = new RewardInfo {serverRewardInfo = battleResult.repair};
            ret.affectedQuests = battleResult.questList;
            ret.leagueResult = battleResult.League;
            ret.BattleChestStatusMessage = battleResult.BattleChestStatusMessage;

            return ret;
        }


        private static RewardInfo UpdateRewardActionsCount(RewardInfo reward)
        {
            // Only "MECH_DESTROYED" rewards get an actions amount, fixed at 5; every other type
            // passes through unchanged.
            switch (reward.serverRewardInfo.rewardType)
            {
                case "MECH_DESTROYED":
                    reward.actionsAmount = 5;
                    return reward;
                default:
                    return reward;
            }
        }
    }
}
