/*
 * Checks the Popup built from a PopupMessage and a list of IOffer. A popup is ready to show only
 * when every offer in it reports ready, and it takes its style and banner ids from the message.
 * ReadyOffer is a minimal IOffer: the test flips its readiness through a public field, and every
 * other member returns a fixed value. Because Popup asks its offers at each IsReadyToShow call,
 * changing Ready after construction changes the answer. Every test builds its own objects, and the
 * constructor only resets the shared engine loop.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Popup;
using Game.Offers;
using UnityEngine;
using Xunit;

namespace Tests.Social
{
	/// <summary>
	/// An offers popup from the server's popup message: shown only once every offer in it can be
	/// shown.
	/// </summary>
	[Collection("Engine")]
	public class OfferPopupTests
	{
		public OfferPopupTests()
		{
			EngineLoop.Reset();
		}

		/// <summary>An offer that is ready to show or not, as the test says.</summary>
		private sealed class ReadyOffer : IOffer
		{
			/// <summary>
			/// IsReadyToShow returns this field on every call, so a test can change it after the
			/// popup has been built.
			/// </summary>
			public bool Ready;

			/// <summary>
			/// Empty add and remove accessors satisfy the interface, so no handler is ever stored
			/// or raised.
			/// </summary>
			public event Action<IOffer> PurchaseCountChanged { add { } remove { } }
			public event Action<IOffer> StateChanged { add { } remove { } }
			public string Id { get; set; }
			public string Type { get { return "PERSONAL_OFFER"; } }
			public IOfferPrice RealPrice { get { return new InGameCurrency("GOLD", 100); } }
			public IOfferPrice FakePrice { get { return null; } }
			public float Discount { get { return 0; } }
			public bool HasFrame { get { return false; } }
			public string Template { get { return string.Empty; } }
			public List<IOfferItem> Items { get { return new List<IOfferItem>(); } }
			public bool Read { get { return false; } }
			public long? ReadTime { get { return null; } }
			public OfferState State { get { return OfferState.Unread; } }
			public OfferPurchaseModel PurchaseModel { get { return OfferPurchaseModel.ByInGameCurrency; } }
			public string Sku { get { return null; } }
			public int PurchaseCount { get { return 0; } }
			public int MaxPurchaseCount { get { return 0; } }
			public bool Sold { get { return false; } }
			public bool UnlimitedPurchase { get { return true; } }
			public string DiscountKey { get { return "feature/offer/discount"; } }
			public bool ShowFakePrice { get { return false; } }
			public long GetTtl(long time) { return 0; }
			public void SetReadTime(long time) { }
			public bool IsReadyToShow() { return Ready; }
			public float ComputeDiscount(float price, float prevPrice) { return 0; }
		}

		/// <summary>
		/// sourceIds lists a and b, the same ids the tests give their offer objects, which are
		/// handed to Popup separately.
		/// </summary>
		private static PopupMessage Message()
		{
			return new PopupMessage
			{
				id = "popup-1",
				title = "offers/title",
				Style = PopupStyle.BigBanner,
				Art = new PopupArtMessage { HeaderBannerId = "header", MainBannerId = "main" },
				sourceIds = new Collection<string> { "a", "b" }
			};
		}

		[Fact]
		public void APopupWaitsForEveryOfferInIt()
		{
			var a = new ReadyOffer { Id = "a", Ready = true };
			var b = new ReadyOffer { Id = "b", Ready = false };
			var popup = new Popup(Message(), new List<IOffer> { a, b });

			// a is ready but b is not, so the popup as a whole is not ready.
			Assert.False(popup.IsReadyToShow());
			b.Ready = true;
			// Flipping b alone, with no rebuild, makes the popup ready, so readiness is computed
			// again on each call.
			Assert.True(popup.IsReadyToShow());
			Assert.Equal(PopupStyle.BigBanner, popup.PopupStyle);
			// The banner id comes from the message's Art.MainBannerId, and the style from Style.
			Assert.Equal("main", popup.MainBannerId);
		}

		[Fact]
		public void APopupKeepsItsOwnOfferListAndOneWithoutOffersIsReady()
		{
			var offers = new List<IOffer> { new ReadyOffer { Id = "a", Ready = true } };
			var popup = new Popup(Message(), offers);

			// The caller's list grows to two after construction, and the list popup.Offers hands
			// back is cleared. Yet the popup still holds its one ready offer, so neither change
			// reaches the popup's own list.
			offers.Add(new ReadyOffer { Id = "b", Ready = false });
			popup.Offers.Clear();

			Assert.Single(popup.Offers);
			Assert.True(popup.IsReadyToShow());
			// A popup with no offers is ready, since no offer can hold it back. The message here
			// sets nothing but its id.
			Assert.True(new Popup(new PopupMessage { id = "empty" }, new List<IOffer>()).IsReadyToShow());
		}
	}
}
