/*
 * Walks a list by index. Current is null before the first MoveNext, and MoveNext stops at the last
 * element instead of moving past it, so IsLastElement stays true after the end. For two items,
 * MoveNext gives true, true, then false, with the position left at 1; Reset returns to before the
 * first item.
 */
using System.Collections;
using System.Collections.Generic;

namespace WRUtils
{
	public class ResetableEnumerator<T> : IEnumerator where T : class
	{
		private int _position = -1;
		private readonly List<T> _list;

		public ResetableEnumerator(List<T> list)
		{
			_list = list;
		}

		public bool MoveNext()
		{
			if (_position + 1 >= _list.Count)
			{
				return false;
			}
			_position++;
			return (_position < _list.Count);
		}

		public int Count
		{
			get
			{
				return _list == null ? 0 : _list.Count;
			}
		}

		public bool IsLastElement()
		{
			return _position == _list.Count - 1;
		}

		public void Reset()
		{
			_position = -1;
		}

		object IEnumerator.Current
		{
			get
			{
				return Current;
			}
		}

		public T Current
		{
			get
			{
				if (_position >= 0 && _position < _list.Count)
				{
					return _list[_position];
				}
				return null;
			}
		}
	}
}
