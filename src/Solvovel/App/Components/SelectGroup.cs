/*
 * Keeps at most one selected item among the registered ones. Selecting an item clears the previous
 * selection, marks the new one and announces it on OnSelect.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace Solvovel.App.Components
{
	public class SelectGroup<T> where T : ISelectable
	{
		private T _current;

		public readonly Signal<T> OnSelect = new Signal<T>();

		private readonly List<ISelectable> _registered = new List<ISelectable>();

		/// <summary>
		/// Duplicates are ignored.
		/// </summary>
		public void Register(ISelectable selectable)
		{
			if (!_registered.Contains(selectable))
			{
				_registered.Add(selectable);
			}
		}

		public void Select(T selectable)
		{
			// Unregistered items, and re-selecting the current item, are no-ops, so OnSelect fires
			// only on a real change.
			bool isIgnored = !_registered.Contains(selectable);
			isIgnored |= selectable.Equals(_current);
			if (!isIgnored)
			{
				if (_current != null)
				{
					_current.SetSelection(select: false);
				}
				_current = selectable;
				_current.SetSelection(select: true);
				OnSelect.Dispatch(_current);
			}
		}
	}
}
