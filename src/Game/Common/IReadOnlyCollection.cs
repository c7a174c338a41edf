/*
 * Minimal read-only collection contract: an element count plus access by integer index.
 */
namespace Game.Common
{
	public interface IReadOnlyCollection<T>
	{
		int count { get; }

		T this[int index] { get; }
	}
}
