/*
 * Data group driven by a scroll adapter. SetData only stores the list and raises DataSetChanged
 * with the new count. The adapter receives this group in Setup, and Create builds and binds a new
 * view while Update rebinds an existing one. Renderers are created on demand and never removed.
 */
using System;
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using WWR.UI.Components;

namespace Solvovel.App.Components.Links.DataGroup
{
	public class DynamicDataGroup<TData, TItem> : DataGroupBase<TData, TItem>, IDynamicDataGroup where TItem : LinkNode, IItemRenderer<TData>, IChangeVisible, new()
	{
		private IDynamicScrollAdapter _scrollAdapter;

		private ScrollRect _scrollRect;

		public event Action<int> DataSetChanged;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// Adds a ScrollRect to the root when none is there.
			_scrollRect = this.RequireComponent<ScrollRect>(string.Empty);
			DynamicScrollParams scrollParams = GetComponent<DynamicScrollParams>(string.Empty);
			_scrollAdapter = DynamicScrollFactory.CreateScrollProvider(_scrollRect.gameObject);
			_scrollAdapter.Setup(scrollParams, this);
		}

		public override void SetData(IList<TData> data)
		{
			_data.Clear();
			_data.AddRange(data);
			this.DataSetChanged.SafeInvoke(_data.Count);
		}

		/// <summary>
		/// Raises DataSetChanged again with the current count without changing the data.
		/// </summary>
		public void ResetData()
		{
			this.DataSetChanged.SafeInvoke(_data.Count);
		}

		public GameObject Create(int i)
		{
			// The renderer index is the creation count, not the data index, so a view made for
			// entry 7 may be named 'item-2'.
			TItem renderer = RequireItem(Items.Count);
			renderer.SetData(_data[i]);
			return renderer.Root.gameObject;
		}

		public void Update(GameObject item, int i)
		{
			// Finds the renderer by its root transform; a view this group did not create is
			// ignored.
			TItem renderer = Items.Find((TItem x) => x.Root == item.transform);
			if (renderer != null)
			{
				renderer.SetData(_data[i]);
			}
		}

		/// <summary>
		/// Example: index 2 of 5 entries gives 2 / 4 = 0.5 on both axes. With one entry or none, no
		/// value is sent, which avoids a division by zero.
		/// </summary>
		public void CenterOn(int index)
		{
			if (!(_scrollAdapter == null))
			{
				_scrollAdapter.CenterOn(index);
				if (_data.Count > 1)
				{
					ScrollValueChanged((float)index / (_data.Count - 1));
				}
			}
		}

		/// <summary>
		/// Only raises onValueChanged for its listeners; it does not move the scroll rect itself.
		/// </summary>
		private void ScrollValueChanged(float value)
		{
			_scrollRect.onValueChanged.Invoke(new Vector2(value, value));
		}
	}
}
