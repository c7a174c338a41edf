// Stand-in for frame8's Optimized ScrollView Adapter (SRIA, namespace
// frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter): the recycling list adapter with the members
// WWR/UI/Components/DynamicScrollFactory.cs calls. Init finds the ScrollRect and its content and
// viewport, follows the scroll position, and reports the view's size; ResetItems keeps one views
// holder per item (made by CreateViewsHolder, filled by UpdateViewsHolder, parented to the
// content), deactivating the ones no longer needed and reusing them up to recycleBinCapacity;
// ScrollTo moves the ScrollRect's normalized position to the item. Nothing is laid out or drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
	public class BaseParams
	{
		public ScrollRect scrollRect;
		public RectTransform viewport;
		public RectTransform content;
		public float contentSpacing;
		public float _DefaultItemSize;
		public int recycleBinCapacity;
		public bool loopItems;
	}

	public class BaseItemViewsHolder
	{
		public RectTransform root;
		public int ItemIndex;
	}

	public abstract class SRIA<TParams, TItemViewsHolder> : MonoBehaviour, IBeginDragHandler, IEndDragHandler
		where TParams : BaseParams
		where TItemViewsHolder : BaseItemViewsHolder
	{
		[SerializeField]
		protected TParams _Params;

		private readonly List<TItemViewsHolder> _items = new List<TItemViewsHolder>();
		private readonly List<TItemViewsHolder> _recycleBin = new List<TItemViewsHolder>();
		private int _itemsCount;

		public bool IsDragging { get; private set; }

		public void Init()
		{
			if (_Params.scrollRect == null)
			{
				_Params.scrollRect = GetComponent<ScrollRect>();
			}
			if (_Params.scrollRect != null)
			{
				if (_Params.content == null)
				{
					_Params.content = _Params.scrollRect.content;
				}
				if (_Params.viewport == null)
				{
					_Params.viewport = _Params.scrollRect.viewport != null
						? _Params.scrollRect.viewport
						: _Params.scrollRect.transform as RectTransform;
				}
				_Params.scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
			}
			OnPostScrollViewSizeChanged();
		}

		public int GetItemsCount()
		{
			return _itemsCount;
		}

		public void ResetItems(int itemsCount)
		{
			_itemsCount = itemsCount;
			while (_items.Count > itemsCount)
			{
				var last = _items[_items.Count - 1];
				_items.RemoveAt(_items.Count - 1);
				Recycle(last);
			}
			for (var i = 0; i < itemsCount; i++)
			{
				TItemViewsHolder holder;
				if (i < _items.Count)
				{
					holder = _items[i];
				}
				else if (_recycleBin.Count > 0)
				{
					holder = _recycleBin[_recycleBin.Count - 1];
					_recycleBin.RemoveAt(_recycleBin.Count - 1);
					holder.ItemIndex = i;
					holder.root.gameObject.SetActive(true);
					_items.Add(holder);
				}
				else
				{
					holder = CreateViewsHolder(i);
					if (holder.root != null && _Params.content != null)
					{
						holder.root.SetParent(_Params.content, false);
					}
					_items.Add(holder);
				}
				holder.ItemIndex = i;
				UpdateViewsHolder(holder);
			}
		}

		private void Recycle(TItemViewsHolder holder)
		{
			if (holder.root == null)
			{
				return;
			}
			if (_recycleBin.Count < _Params.recycleBinCapacity)
			{
				holder.root.gameObject.SetActive(false);
				_recycleBin.Add(holder);
			}
			else
			{
				Destroy(holder.root.gameObject);
			}
		}

		/// <summary>
		/// Moves the scroll position so the item stands at the given part of the viewport: the
		/// first item at the start, the last at the end.
		/// </summary>
		public void ScrollTo(int itemIndex, float normalizedOffsetFromViewportStart, float normalizedPositionOfItemPivotToUse)
		{
			var scrollRect = _Params.scrollRect;
			if (scrollRect == null)
			{
				return;
			}
			var position = _itemsCount > 1 ? Mathf.Clamp01((float)itemIndex / (_itemsCount - 1)) : 0f;
			if (scrollRect.vertical)
			{
				scrollRect.verticalNormalizedPosition = 1f - position;
			}
			else
			{
				scrollRect.horizontalNormalizedPosition = position;
			}
		}

		protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);

		protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

		protected virtual void OnPostScrollViewSizeChanged()
		{
		}

		protected virtual void OnScrollValueChanged()
		{
		}

		private void OnScrollRectValueChanged(Vector2 position)
		{
			OnScrollValueChanged();
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			IsDragging = true;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			IsDragging = false;
		}

		protected virtual void OnDestroy()
		{
			if (_Params != null && _Params.scrollRect != null)
			{
				_Params.scrollRect.onValueChanged.RemoveListener(OnScrollRectValueChanged);
			}
		}
	}
}
