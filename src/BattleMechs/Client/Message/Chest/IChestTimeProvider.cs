namespace BattleMechs.Client.Message.Chest
{
    public interface IChestTimeProvider
    {
        long NextChestDelta { get; }
    }
}
