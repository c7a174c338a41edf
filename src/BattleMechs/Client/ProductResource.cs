/*
 * Client call that fetches the product list and returns the base class's Holder.
 */
using System;
using BattleMechs.Client.Message;
using Game.Core;
using RestClient;

namespace BattleMechs.Client
{
	public class ProductResource : AbstractResource
	{
		public ProductResource() : base("product"){}

		public Holder GetProductList(Action<ProductListMessage> onSuccess, ErrorCallback onFailure )
		{
			return DoGet("list", onSuccess, onFailure );
		}
	}
}
