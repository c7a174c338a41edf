/*
 * Places each item under a fixed slot: every direct child of Root at initialization becomes a
 * placeholder, and item i is reparented under child i.
 */
using System;
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Solvovel.App.Components.Links.DataGroup
{
	public class PlaceholderDataGroup<TData, TItem> : DataGroup<TData, TItem> where TItem : LinkNode, IItemRenderer<TData>, IChangeVisible, new()
	{
		protected readonly List<Transform> _placeHolders = new List<Transform>();

		protected override void InitializeItemViewBase()
		{
			base.InitializeItemViewBase();
			// All direct children count, in sibling order, including any template or content child
			// found there.
			for (int i = 0; i < Root.childCount; i++)
			{
				Transform child = Root.GetChild(i);
				_placeHolders.Add(child);
			}
		}

		/// <summary>
		/// An index past the last placeholder throws ArgumentException. Otherwise the item is
		/// reused or cloned as in DataGroup and moved under its slot, keeping its local layout.
		/// </summary>
		protected override TItem RequireItem(int itemIndex)
		{
			if (itemIndex >= _placeHolders.Count)
			{
				throw new ArgumentException("Not enough placeholders!");
			}
			Transform parent = _placeHolders[itemIndex];
			TItem result = base.RequireItem(itemIndex);
			result.Root.SetParent(parent, worldPositionStays: false);
			return result;
		}
	}
}
