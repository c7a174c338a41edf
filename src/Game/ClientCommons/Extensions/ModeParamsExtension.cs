/*
 * Translates server ModeParams strings into client GameMode and GameType values. It also places a
 * timestamp within the mode's start and finish window.
 */
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message;
using UnityEngine;

namespace Game.ClientCommons.Extensions {
    public static class ModeParamsExtension {
        public enum ModeParamsState {
            NotStarted,
            Active,
            Finished
        }

        /// <summary>
        /// Matching is exact and case-sensitive. A null ModeParams or any unlisted name gives null
        /// rather than a default mode.
        /// </summary>
        public static GameMode? SafeGetGameMode(this ModeParams modeParams) {
            if (modeParams == null)
                return null;

            switch (modeParams.modeName) {
                case "BeaconRush":
                    return GameMode.EXTERMINATION;
                case "TeamDeathmatch":
                    return GameMode.DEATHMATCH;
                // The two spellings map to different modes: "KingOfHill" gives KING_OF_THE_HILL,
                // while "KingOfTheHill" below gives KING_OF_THE_ARENA.
                case "KingOfHill":
                    return GameMode.KING_OF_THE_HILL;
                case "KingOfTheHill":
                    return GameMode.KING_OF_THE_ARENA;
                case "FreeForAll":
                    return GameMode.FREE_FOR_ALL;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Falls back to 0 cast to GameType for a null ModeParams or an unrecognised modeType, so
        /// callers compare against that value rather than null.
        /// </summary>
        public static GameType SafeGetGameType(this ModeParams modeParams) {
            if (modeParams == null)
                return 0;

            switch (modeParams.modeType) {
                case "WithBots":
                    return GameType.BOTS;
                case "Default":
                    return GameType.DEFAULT;
                case "Skirmish":
                    return GameType.SKIRMISH;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// The window includes its start and excludes its finish. With modeStart 100 and modeFinish
        /// 200, now 99 is not started, 100 and 199 are active, and 200 is finished. now must be in
        /// the same units as those fields, and unlike the Safe methods, these read modeParams
        /// without a null check.
        /// </summary>
        public static bool IsNotStarted(this ModeParams modeParams, long now) {
            return now < modeParams.modeStart;
        }

        public static bool IsActive(this ModeParams modeParams, long now) {
            return now >= modeParams.modeStart && now < modeParams.modeFinish;
        }

        public static bool IsFinished(this ModeParams modeParams, long now) {
            return now >= modeParams.modeFinish;
        }

        /// <summary>
        /// Gives the same answer as the three predicates above, checking the start first.
        /// </summary>
        public static ModeParamsState GetState(this ModeParams modeParams, long now) {
            if (now < modeParams.modeStart)
                return ModeParamsState.NotStarted;

            return now >= modeParams.modeFinish ? ModeParamsState.Finished : ModeParamsState.Active;
        }
    }
}
