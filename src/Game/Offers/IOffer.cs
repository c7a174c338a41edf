/*
 * Shop offer contract: identity, real and fake prices with a discount, items, read state, offer
 * state, purchase model and purchase counts. It raises events when the purchase count or the state
 * changes.
 */
using BattleMechs.Client.Api.V1.Offers;
using System;
using System.Collections.Generic;
using Game.Offers.UI;
using UnityEngine;

namespace Game.Offers
{
	public interface IOffer
	{
		event Action<IOffer> PurchaseCountChanged;
		event Action<IOffer> StateChanged;

		string Id { get; }
		string Type { get; }
		IOfferPrice RealPrice { get; }
		IOfferPrice FakePrice { get; }
		float Discount { get; }
		bool HasFrame { get; }
		string Template { get; }
		List<IOfferItem> Items { get; }
		bool Read { get; }
		long? ReadTime { get; }		
		OfferState State { get; }
		OfferPurchaseModel PurchaseModel { get; }
		string Sku { get; }
		int PurchaseCount { get; }
		int MaxPurchaseCount { get; }
		bool Sold { get; }
		bool UnlimitedPurchase { get; }
		string DiscountKey { get; }
		bool ShowFakePrice { get; }

		/// <summary>
		/// GetTtl and SetReadTime take the time from the caller as a long.
		/// </summary>
		long GetTtl(long time);
		void SetReadTime(long time);
		bool IsReadyToShow();
		/// <summary>
		/// Derives a float discount from a price and a previous price.
		/// </summary>
		float ComputeDiscount(float price, float prevPrice);
	}
}
