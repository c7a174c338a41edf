/*
 * Keeps session-only string values, mostly battle ids, in memory as plain settable properties.
 */
using Game.Core;

public class RuntimeStorageService : Service
{
    public string PremiumBoughtBattleId { get; set; }
    public string IncreasedByAdBattleId { get; set; }
    public string ShowedAdPopupBattleId { get; set; }
    public string MatchMakingAnalyticsSource { get; set; }
}
