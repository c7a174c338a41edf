/*
 * ErrorMessage subtype naming the current buff and the conflicting new one.
 */
namespace BattleMechs.Client.Message.Buff
{
    public class BuffActivateConflictMessage : ErrorMessage
    {
        public IdWithString CurrentBuffId;
        public IdWithString NewBuffId;
    }
}
