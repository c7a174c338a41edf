namespace BattleMechs.Client.Message
{
    /// <summary>
    /// The game modes the server offers, and whether the new-mode timer is shown.
    /// </summary>
    public class ModesMessage
    {
        public Collection<ModeParams> modeParamsList;
        public bool showTimer;
    }
}
