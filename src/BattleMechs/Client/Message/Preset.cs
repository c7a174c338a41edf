namespace BattleMechs.Client.Message
{
    public class Preset
    {
        public string Icon;
        public Collection<PresetMech> Mechs;
    }
}
