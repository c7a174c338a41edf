/*
 * Empty message class with no fields, used as a skin response.
 */
namespace BattleMechs.Client.Message
{
    public class SkinResponseMessage
    {
    }
}
