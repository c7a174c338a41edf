/*
 * Outcome values numbered 0 to 6 by position, so their order must stay stable.
 */
namespace BattleMechs.Client.Message.Battle.Event
{
    public enum BattleResult
    {
        VICTORY,
        DEFEAT,
        DRAW,
        WIN,
        LOSE,
        Win,
        BattleWon,
    }
}
