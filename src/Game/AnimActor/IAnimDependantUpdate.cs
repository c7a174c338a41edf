/*
 * A hook for work that has to run after the animator has updated.
 */
namespace Game.AnimActor
{
	public interface IAnimDependantUpdate
	{
		void AfterAnimatorUpdate ();
	}
}
