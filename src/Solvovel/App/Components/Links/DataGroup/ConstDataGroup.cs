/*
 * Uses the placeholders themselves as item views instead of cloning a template. All slots start
 * hidden, and slot i is activated and bound as item i the first time it is needed. The group can
 * therefore never hold more items than it has children.
 */
using System;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace Solvovel.App.Components.Links.DataGroup
{
	public class ConstDataGroup<TData, TItem> : PlaceholderDataGroup<TData, TItem> where TItem : LinkNode, IItemRenderer<TData>, IChangeVisible, new()
	{
		protected override void InitializeItemViewBase()
		{
			base.InitializeItemViewBase();
			_placeHolders.ForEach(delegate(Transform x)
			{
				x.TrySetActive(false);
			});
		}

		/// <summary>
		/// Asking past the last slot throws NotSupportedException.
		/// </summary>
		protected override TItem RequireItem(int itemIndex)
		{
			if (itemIndex >= _placeHolders.Count)
			{
				throw new NotSupportedException("Can't instantiate new ItemRenderer in ConstDataGroup. Required item index out of bund existing item renderers.");
			}
			// LazyInitItem returns Items[itemIndex], which holds when items are created in index
			// order, as DataGroup.SetData does: when index 2 is first required, Items already
			// holds 0 and 1, so the new item lands at 2.
			return (Items.Count > itemIndex) ? Items[itemIndex] : LazyInitItem(itemIndex);
		}

		private TItem LazyInitItem(int itemIndex)
		{
			Transform placeholder = _placeHolders[itemIndex];
			placeholder.TrySetActive(true);
			SetupItemInternal(placeholder);
			return Items[itemIndex];
		}
	}
}
