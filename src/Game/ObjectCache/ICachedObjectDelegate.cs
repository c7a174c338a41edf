/*
 * Callback hook for an object being activated, through OnActivate.
 */
namespace Game.ObjectCache
{
	public interface ICachedObjectDelegate
	{
		void OnActivate();
	}
}
