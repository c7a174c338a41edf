using Game.Resource;

namespace Game.ActorTools
{
	/// <summary>
	/// A resource that makes an actor (a mech), as ResourceUtils.MakeMech and the mech provider asset hand it out.
	/// </summary>
	public interface IActorResource : IResource
	{
	}
}
