/*
 * Maps matchmaking game modes to localization keys for mode titles, mode descriptions and
 * league-rating tooltips. Each lookup is a switch over the server GameMode enum that returns one
 * of the constant keys below. Titles and descriptions give an empty string for unlisted modes,
 * while tooltips fall back to a default key. The game-type overload checks Skirmish first and
 * collapses several modes into the random-mode title.
 */
using System.Collections.Generic;
using GameUI;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

public static class ModeNamingUtils
{
    #region LocalizationKeys

    /// <summary>
    /// KeepOnHill uses these koh keys, while KingOfTheHill has its own koth keys.
    /// </summary>
    private const string DominationLocalizationKey = "modes/koh/title";
    private const string BrLocalizationKey = "modes/br/title";
    private const string TdmLocalizationKey = "modes/tdm/title";
    private const string KingOfTheHillLocalizationKey = "modes/koth/title";
    private const string FfaLocalizationKey = "modes/ffa/title";
    private const string RndmLocalizationKey = "modes/random_mode";
    
    private const string DominationModeDescriptionKey = "modes/select_popup/description/koh";
    private const string BrModeDescriptionKey = "modes/select_popup/description/br";
    private const string TdmModeDescriptionKey = "modes/select_popup/description/tdm";
    private const string KingOfTheHillModeDescriptionKey = "modes/select_popup/description/koth";
    private const string FfaLocalizationModeDescriptionKey = "modes/select_popup/description/ffa";
    private const string RandomModeDescriptionKey = "modes/select_popup/description/random";
    
    private const string LeagueTooltipDefaultKey = "modes/select_popup/hint_leagues_rating_off";
    private const string LeagueTooltipFfaKey = "modes/select_popup/hint_ffa_leagues_rating_off";
    private const string LeagueTooltipKothKey = "modes/select_popup/hint_koth_leagues_rating_off";

    public const string SkirmishModeNameKey = "skirmish/name";
    
    #endregion
    
    #region ServerValues
    
    /// <summary>
    /// A null mode yields the random-mode title key; otherwise the non-nullable overload decides.
    /// </summary>
    public static string GetModeLocalizationKey(BattleMechs.Client.Api.V1.Matchmaking2.GameMode? mode)
    {
        return mode == null ? RndmLocalizationKey : GetModeLocalizationKey(mode.Value);
    }
    
    public static string GetModeLocalizationKey(BattleMechs.Client.Api.V1.Matchmaking2.GameMode mode)
    {
        switch (mode)
        {
            case BattleMechs.Client.Api.V1.Matchmaking2.GameMode.KeepOnHill:
                return DominationLocalizationKey;
            
            case BattleMechs.Client.Api.V1.Matchmaking2.GameMode.BattleRoyale:
                return BrLocalizationKey;
            
            case BattleMechs.Client.Api.V1.Matchmaking2.GameMode.TeamDeathmatch:
                return TdmLocalizationKey;
            
            case BattleMechs.Client.Api.V1.Matchmaking2.GameMode.KingOfTheHill:
                return KingOfTheHillLocalizationKey;
            
            case BattleMechs.Client.Api.V1.Matchmaking2.GameMode.FreeForAll:
                return FfaLocalizationKey;
            
            // Any mode not listed above gives an empty key rather than an exception.
            default:
                return string.Empty;
        }
    }
    
    /// <summary>
    /// Skirmish wins regardless of modes. Otherwise one mode gives its own title ([TeamDeathmatch]
    /// gives the tdm title), two or more give the random title, and when IsNullOrEmpty reports no
    /// modes the result is empty.
    /// </summary>
    public static string GetModeLocalizationKey(BattleMechs.Client.Api.V1.Matchmaking2.GameType gameType, List<BattleMechs.Client.Api.V1.Matchmaking2.GameMode> modes)
    {
        if (gameType == BattleMechs.Client.Api.V1.Matchmaking2.GameType.Skirmish)
        {
            return SkirmishModeNameKey;
        }

        if (!modes.IsNullOrEmpty())
        {
            return modes.Count > 1 ? RndmLocalizationKey : GetModeLocalizationKey(modes[0]);
        }

        return string.Empty;
    }

    /// <summary>
    /// Covers the same modes as the title switch; the random description has no GameMode and comes
    /// from GetModeDescriptionRandomKey instead.
    /// </summary>
    public static string GetModeDescriptionLocalizationKey(BattleMechs.Client.Api.V1.Matchmaking2.GameMode mode)
    {
        switch (mode)
        {
            case BattleMechs.Client.Api.V1.Matchmaking2.GameMode.KeepOnHill:
                return DominationModeDescriptionKey;
            
            case BattleMechs.Client.Api.V1.Matchmaking2.GameMode.BattleRoyale:
                return BrModeDescriptionKey;

            case BattleMechs.Client.Api.V1.Matchmaking2.GameMode.TeamDeathmatch:
                return TdmModeDescriptionKey;

            case BattleMechs.Client.Api.V1.Matchmaking2.GameMode.KingOfTheHill:
                return KingOfTheHillModeDescriptionKey;

            case BattleMechs.Client.Api.V1.Matchmaking2.GameMode.FreeForAll:
                return FfaLocalizationModeDescriptionKey;
            
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Only KingOfTheHill and FreeForAll have their own tooltip; every other mode gets the default,
    /// so this never returns an empty string.
    /// </summary>
    public static string GetModeLeagueTooltipKey(BattleMechs.Client.Api.V1.Matchmaking2.GameMode mode)
    {
        switch (mode)
        {
            case BattleMechs.Client.Api.V1.Matchmaking2.GameMode.KingOfTheHill:
                return LeagueTooltipKothKey;
            
            case BattleMechs.Client.Api.V1.Matchmaking2.GameMode.FreeForAll:
                return LeagueTooltipFfaKey;
            
            default:
                return LeagueTooltipDefaultKey;
        }
    }

    /// <summary>
    /// Exposes the constant random-mode keys for callers that have no GameMode to pass.
    /// </summary>
    public static string GetModeDescriptionRandomKey => RandomModeDescriptionKey;

    public static string GetModeTitleRandomKey => RndmLocalizationKey;

    /// <summary>
    /// Unlike the members above, this value is read from Player.serverCustomParamsData on each
    /// access rather than being a constant key.
    /// </summary>
    public static string SkirmishModeDescription => Player.serverCustomParamsData.SkirmishDescription;
    
    #endregion
}
