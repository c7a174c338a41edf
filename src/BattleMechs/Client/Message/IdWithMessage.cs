/*
 * Class with no members; its instances carry no data of their own.
 */
namespace BattleMechs.Client.Message
{
    public class IdWithMessage
    {
    }
}
