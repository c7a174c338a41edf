/*
 * Abstract renderer base: a LinkNode whose subclasses bind a TData through SetData.
 */
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace Solvovel.App.Components.Links.DataGroup
{
	public abstract class LinkItemRenderer<TData> : LinkNode, IItemRenderer<TData>
	{
		public abstract void SetData(TData data);
	}
}
