/*
 * Eagerly binds a data list to renderers: one renderer per entry, reused by index, with extras
 * hidden.
 */
using System;
using System.Collections.Generic;

namespace Solvovel.App.Components.Links.DataGroup
{
	public class DataGroup<TData, TItem> : DataGroupBase<TData, TItem> where TItem : LinkNode, IItemRenderer<TData>, IChangeVisible, new()
	{
		/// <summary>
		/// Example: with 5 Items and 3 entries, items 0 to 2 get data and are shown, while items 3
		/// and 4 are hidden but kept for reuse.
		/// </summary>
		public override void SetData(IList<TData> data)
		{
			_data.Clear();
			_data.AddRange(data);
			for (int i = 0; i < data.Count; i++)
			{
				TItem tItem = RequireItem(i);
				tItem.SetData(data[i]);
				tItem.SetVisible(isVisible: true);
			}
			for (int j = _data.Count; j < Items.Count; j++)
			{
				Items[j].SetVisible(isVisible: false);
			}
		}

		/// <summary>
		/// Linear search in creation order; returns null when nothing matches.
		/// </summary>
		public virtual TItem GetItem(Func<TItem, bool> findFn)
		{
			foreach (TItem item in Items)
			{
				if (findFn(item))
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Reuses an existing renderer at that index and only clones when the list is too short.
		/// </summary>
		protected override TItem RequireItem(int itemIndex)
		{
			return (Items.Count > itemIndex) ? Items[itemIndex] : base.RequireItem(itemIndex);
		}
	}
}
