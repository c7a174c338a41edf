/*
 * Base for lists of item renderers built from one template object. On initialization the template
 * is found and hidden. RequireItem clones the template under the content root and wraps each clone
 * in a new TItem. Items keeps renderers in creation order, and each subclass's SetData decides how
 * data maps onto them.
 */
using System;
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Solvovel.App.Components.Links.DataGroup
{
	public abstract class DataGroupBase<TData, TItem> : LinkNode, IDataGroup<TData, TItem> where TItem : IItemRenderer<TData>, IChangeVisible, new()
	{
		public readonly List<TItem> Items = new List<TItem>();

		/// <summary>
		/// Setup actions applied to each renderer as it is created.
		/// </summary>
		protected readonly List<Action<TItem>> _setupers = new List<Action<TItem>>();

		protected readonly List<TData> _data = new List<TData>();

		protected GameObject _initialView;

		/// <summary>
		/// Falls back to this node's own root when there is no '#content' child.
		/// </summary>
		protected GameObject ContentRoot => GetGameObject("#content", string.Empty);

		/// <summary>
		/// Runs from SetRoot after the reference tree exists, so the template lookups below can
		/// resolve.
		/// </summary>
		protected override void OnInitialize()
		{
			base.OnInitialize();
			InitializeItemViewBase();
		}

		protected virtual void InitializeItemViewBase()
		{
			// Requires either '#content#item' or '#item'; if neither is linked, SetActive is
			// called on null and throws. The template stays hidden, and clones start inactive with
			// it.
			_initialView = GetGameObject("#content#item", "#item");
			_initialView.SetActive(false);
		}

		/// <summary>
		/// Only affects items created after the call; existing Items are not revisited.
		/// </summary>
		public virtual void SetupItem(Action<TItem> setupAction)
		{
			_setupers.Add(setupAction);
		}

		/// <summary>
		/// Clones are named by the index asked for, for example 'item-3'.
		/// </summary>
		protected virtual TItem RequireItem(int itemIndex)
		{
			GameObject itemView = UnityEngine.Object.Instantiate(_initialView, ContentRoot.transform, worldPositionStays: false);
			itemView.name = "item-" + itemIndex;
			return SetupItemInternal(itemView.transform);
		}

		/// <summary>
		/// Setup actions run before SetRoot, so they see the item before its reference tree and
		/// OnInitialize exist. The LinkNode check is needed because this base does not require
		/// TItem to be a LinkNode.
		/// </summary>
		protected virtual TItem SetupItemInternal(Transform transform)
		{
			TItem item = new TItem();
			_setupers.Foreach(delegate(Action<TItem> setup)
			{
				setup(item);
			});
			if (item is LinkNode)
			{
				(item as LinkNode).SetRoot(transform);
			}
			Items.Add(item);
			return item;
		}

		public abstract void SetData(IList<TData> data);
	}
}
