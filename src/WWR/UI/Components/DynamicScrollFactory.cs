/*
 * CreateScrollProvider attaches a Frame8DynamicScrollAdapter to the scroll object through
 * SafeAddComponent. Setup must be called before the adapter is used. It subscribes to the data
 * group's DataSetChanged event, copies the DynamicScrollParams values into BaseParams and then
 * calls Init. View holders get their root objects from the data group's Create and are refreshed
 * through its Update. A data-set change resets the item count. A CenterOn call made before the
 * scroll rect has been sized or scrolled is stored and replayed after the next size change.
 */
using System;
using UnityEngine;
using frame8.Logic.Misc.Visual.UI.MyScrollViewAdapter;
using UnityEngine.UI;
using frame8.Logic.Misc.Visual.UI;
using UnityEngine.EventSystems;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using Scripts.Utils;
using Object = UnityEngine.Object;
using Solvovel.App.Components.Links.DataGroup;

namespace WWR.UI.Components
{
	public static class DynamicScrollFactory
	{
		public static IDynamicScrollAdapter CreateScrollProvider(GameObject scrollObject)
		{
			var provider = scrollObject.SafeAddComponent<Frame8DynamicScrollAdapter>();
			return provider;
		}
	}

	/// <summary>
	/// An inspector holder whose values Setup copies into BaseParams.
	/// </summary>
	public class DynamicScrollParams : MonoBehaviour
	{
		public float Spacing;
		public float DefaultItemSize;

		public Transform Viewport;
		public int ItemsBuffer;

		public bool Loop;
	}

	public class Frame8DynamicScrollAdapter :  SRIA<BaseParams, BaseItemViewsHolder>, IDynamicScrollAdapter
	{
		private IDynamicDataGroup _adapter;
		/// <summary>
		/// Pending CenterOn target. Only the latest request is kept, and it is cleared once
		/// applied.
		/// </summary>
		private int? _requestedStartIndex;
		/// <summary>
		/// Becomes true on the first size change or scroll event. Until then, CenterOn only records
		/// its index.
		/// </summary>
		private bool _appliedScrollRect;

		public void Setup(DynamicScrollParams parameters, IDynamicDataGroup  adapter)
		{
			_adapter = adapter;
			_adapter.DataSetChanged += OnDataSetChanged;
			
			// A Viewport that is not a RectTransform becomes null through the as cast.
			this._Params = new BaseParams()
			{
				contentSpacing = parameters.Spacing,
				viewport = parameters.Viewport as RectTransform,
				_DefaultItemSize = parameters.DefaultItemSize,
				recycleBinCapacity = parameters.ItemsBuffer,
				loopItems = parameters.Loop
			};
			// Init comes after _Params is assigned, because it depends on these settings.
			Init();
		}

		public void CenterOn(int index)
		{
			if (!_appliedScrollRect)
			{
				_requestedStartIndex = index;
			}
			else
			{
				ScrollToInternal(index);
			}
		}

		protected override void OnPostScrollViewSizeChanged()
		{
			base.OnPostScrollViewSizeChanged();

			_appliedScrollRect = true;

			if (_requestedStartIndex.HasValue)
			{
				ScrollToInternal(_requestedStartIndex.Value);
			}
		}

		protected override void OnScrollValueChanged()
		{
			base.OnScrollValueChanged();

			_appliedScrollRect = true;
		}

		private void OnEnable()
		{
			if (_Params == null || _Params.scrollRect == null)
			{
				return;
			}

			// If a drag is still flagged on re-enable, the scroll rect receives an end-drag with
			// fresh event data.
			if (IsDragging)
			{
				var eventData = new PointerEventData(EventSystem.current);
				_Params.scrollRect.OnEndDrag(eventData);
			}
		}

		private void ScrollToInternal(int index)
		{
			var itemsCount = GetItemsCount();
			// The first and last items get offset 0 and the others 0.5. With 10 items, indices 0
			// and 9 use 0 and index 4 uses 0.5.
			var isBoundary = index == 0 || index == itemsCount - 1;
			var positionOffset = isBoundary ? 0f : 0.5f;

			// Cleared before scrolling, so a later size change does not replay it.
			_requestedStartIndex = null;

			ScrollTo(index, positionOffset, positionOffset);
		}

		private void OnDataSetChanged(int count)
		{
			// Rebuilds the items for the new count reported by the data group.
			ResetItems(count);
		}

		protected override BaseItemViewsHolder CreateViewsHolder(int itemIndex)
		{
			var instance = new BaseItemViewsHolder();
			// The data group creates the root object for this index, and this holder wraps it.
			var root = _adapter.Create(itemIndex);
			instance.root = root.transform as RectTransform;
			instance.ItemIndex = itemIndex;
			return instance;
		}

		protected override void UpdateViewsHolder(BaseItemViewsHolder newOrRecycled)
		{
			_adapter.Update(newOrRecycled.root.gameObject, newOrRecycled.ItemIndex);
		}

		protected override void OnDestroy()
		{
			if (_adapter != null)
			{
				// Unsubscribing keeps later DataSetChanged events from reaching a destroyed
				// component.
				_adapter.DataSetChanged -= OnDataSetChanged;
			}

			base.OnDestroy();
		}
	}
}
