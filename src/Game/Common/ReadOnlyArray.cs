/*
 * Wraps an array so callers get only its length and indexed reads, never element assignment.
 */
namespace Game.Common
{
	public struct ReadOnlyArray<T>
	{
		T[] _array;

		public ReadOnlyArray(T[] array)
		{
			this._array = array;
		}

		public int count { get { return _array.Length; } }

		public T this[int index] { get { return _array[index]; } }
		public T this[uint index] { get { return _array[index]; } }
	}
}
