using Game.Actor;
using Game.Resource;

namespace Game.ActorTools
{
	/// <summary>
	/// An actor made from a loadable resource (a mech prefab).
	/// </summary>
	public interface IActorResource : IActor, IResource
	{
	}
}
