/*
 * Class with no members in the base Message namespace.
 */
namespace BattleMechs.Client.Message
{
    public class PlayerInfo
    {
    }
}
