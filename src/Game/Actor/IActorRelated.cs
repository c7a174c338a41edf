/*
 * Read-only access to the actor that an object belongs to.
 */
namespace Game.Actor
{
	public interface IActorRelated
	{
		IActor actor { get; }
	}
}
