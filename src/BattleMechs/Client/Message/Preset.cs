namespace BattleMechs.Client.Message
{
    public class Preset
    {
        public string Icon;
    }
}
