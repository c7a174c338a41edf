/*
 * One named boolean HUD setting, with its value and an Editable flag.
 */
namespace BattleMechs.Client.Message
{
    public class HUDMessageParamBoolean
    {
        public bool Editable;
        public string Name;
        public bool Value;
    }
}
