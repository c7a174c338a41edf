/*
 * Rename result listing RenameError values; it can report several at once.
 */
namespace BattleMechs.Client.Message
{
    public class RenameResponse
    {
        public Collection<RenameError> errors;
    }
}
