namespace BattleMechs.Client.Message
{
    /// <summary>
    /// A health band of a bot game: from fromHpPercent of the player's health down, the player's
    /// damage is scaled by incomePercent and the bots' by outcomePercent.
    /// </summary>
    public class BotGameDamageRangeModifier
    {
        public float fromHpPercent;
        public float incomePercent;
        public float outcomePercent;
    }
}
