/*
 * Lets implementers expose NextChestDelta as a read-only float.
 */
namespace BattleMechs.Client.Message.Chest
{
    public interface IChestTimeProvider
    {
        float NextChestDelta { get; }
    }
}
