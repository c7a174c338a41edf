using Game.Resource;

/// <summary>
/// A bot prefab as the resource providers list it; making one gives the bot.
/// </summary>
public interface IBotResource : IBot, IResource, IResourceSource
{
}
