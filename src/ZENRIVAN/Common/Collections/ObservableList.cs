/*
 * Hides List's Add, Remove, Clear and Sort behind versions that call ListModified once the change
 * is made.
 */
using System;
using System.Collections.Generic;

namespace ZENRIVAN.Common.Collections
{
	/// <summary>
	/// A list that raises ListModified after each change, unless ListModifiedEventEnabled is off.
	/// </summary>
	public class ObservableList<T> : List<T>
	{
		public event Action ListModified;

		public bool ListModifiedEventEnabled { get; set; } = true;

		/// <summary>
		/// These members use new, not override. Calls through a List&lt;T&gt; or an interface
		/// reference raise no event, and neither do other List members such as Insert or AddRange.
		/// </summary>
		public new void Add(T item)
		{
			base.Add(item);
			OnListModified();
		}

		public new bool Remove(T item)
		{
			bool removed = base.Remove(item);
			// A Remove that finds nothing raises no event.
			if (removed)
				OnListModified();
			return removed;
		}

		public new void Clear()
		{
			base.Clear();
			OnListModified();
		}

		public new void Sort(Comparison<T> comparison)
		{
			base.Sort(comparison);
			OnListModified();
		}

		private void OnListModified()
		{
			if (ListModifiedEventEnabled && ListModified != null)
				ListModified();
		}
	}
}
