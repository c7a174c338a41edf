/*
 * Upgrade end response carrying only the upgraded item's id.
 */
namespace BattleMechs.Client.Message
{
    public class UpgradeEndResponse
    {
        public string id;
    }
}
