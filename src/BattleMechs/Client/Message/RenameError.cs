/*
 * Rename failure kinds; Length is 0, the default of an unset value.
 */
namespace BattleMechs.Client.Message
{
    public enum RenameError
    {
        Length,
        Notunique,
        Forbidden,
        Invalid,
    }
}
