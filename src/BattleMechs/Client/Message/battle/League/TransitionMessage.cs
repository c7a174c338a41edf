namespace BattleMechs.Client.Message.battle.League
{
    /// <summary>
    /// A player's league place before and after a battle.
    /// </summary>
    public class TransitionMessage
    {
        public TransitionEntryMessage From;
        public TransitionEntryMessage To;
    }
}
