/*
 * Holds HUD settings as a Collection of named boolean parameters (HUDMessageParamBoolean).
 */
namespace BattleMechs.Client.Message
{
    public class HUDMessage
    {
        public Collection<HUDMessageParamBoolean> BooleanConfig;
    }
}
