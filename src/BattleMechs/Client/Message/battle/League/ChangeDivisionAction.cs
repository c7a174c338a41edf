namespace BattleMechs.Client.Message.battle.League
{
    /// <summary>
    /// A pending move to another division, and the games left before it happens.
    /// </summary>
    public class ChangeDivisionAction
    {
        public int GamesToChange;
    }
}
