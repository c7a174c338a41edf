namespace Game.ObjectCache
{
	/// <summary>
	/// A cached object that is handed out from a pool and goes back to it when it deactivates.
	/// </summary>
	public class PooledObject : CachedObject
	{
	}
}
