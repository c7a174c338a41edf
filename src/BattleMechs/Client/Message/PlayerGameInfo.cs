namespace BattleMechs.Client.Message
{
    public class PlayerGameInfo
    {
        public Collection<PresetMech> MechsPresets;
    }
}
