/*
 * Shows or hides an item and binds data in one call. The item becomes visible only when data is
 * non-null, and also when isActive is true in the overloads that take it. Data is pushed only to
 * visible items. Each overload returns the visibility it set, or false for a null item.
 */
using System;
using Solvovel.App.Utils.Extensions;

namespace Solvovel.App.Components
{
	public static class ItemRendererExtensions
	{
		public static bool ActivateState<TItemRenderer, TData>(this TItemRenderer item, TData data) where TItemRenderer : IItemRenderer<TData>, IChangeVisible
		{
			if (item == null)
			{
				return false;
			}
			// For a value-type TData this is always true, so the item is always shown.
			bool isVisible = data != null;
			item.SetVisible(isVisible);
			if (isVisible)
			{
				item.SetData(data);
			}
			return isVisible;
		}

		public static bool ActivateState<TItemRenderer, TData>(this TItemRenderer item, bool isActive, TData data) where TItemRenderer : IItemRenderer<TData>, IChangeVisible
		{
			if (item == null)
			{
				return false;
			}
			bool isVisible = isActive && data != null;
			item.SetVisible(isVisible);
			if (isVisible)
			{
				item.SetData(data);
			}
			return isVisible;
		}

		/// <summary>
		/// Same rule, but binds through the supplied activator instead of IItemRenderer.SetData, so
		/// any IChangeVisible can be used.
		/// </summary>
		public static bool ActivateState<TData>(this IChangeVisible item, bool isActive, TData data, Action<TData> activator)
		{
			if (item == null)
			{
				return false;
			}
			bool isVisible = isActive && data != null;
			item.SetVisible(isVisible);
			if (isVisible)
			{
				activator(data);
			}
			return isVisible;
		}
	}
}
