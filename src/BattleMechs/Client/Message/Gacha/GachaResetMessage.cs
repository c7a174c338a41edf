/*
 * Asks to reset a gacha container for the given preset type.
 */
namespace BattleMechs.Client.Message.Gacha
{
    public class GachaResetMessage
    {
        public string ContainerId;
        public string PresetType;
    }
}
