/*
 * Holds one added and one removed item of type T.
 */
namespace Game.Common
{
	public class CollectionChangeInfo<T>
	{
		public T addedItem;
		public T removedItem;
	}
}
