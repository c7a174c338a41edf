/*
 * Checks the life of an OfferPurchase through a subclass that counts its begin and cancel hooks
 * and finishes only when the test calls Answer. Launch begins the purchase once however often it
 * is called, Finished is raised once with the first result, and later answers, cancels and
 * launches after the end change nothing.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Offer;
using Game.Offers;
using UnityEngine;
using Xunit;

namespace Tests.Social
{
	/// <summary>
	/// The life of an offer purchase, which the purchase queue and the offer screens rely on: it
	/// runs once, and ends once, with one result.
	/// </summary>
	[Collection("Engine")]
	public class OfferPurchaseTests
	{
		public OfferPurchaseTests()
		{
			EngineLoop.Reset();
		}

		/// <summary>A purchase whose store answers when the test says so.</summary>
		private sealed class AnsweredPurchase : OfferPurchase
		{
			public int Begun;
			public int Canceled;

			/// <summary>
			/// The first base argument is null, and the analytics carry only a source.
			/// </summary>
			public AnsweredPurchase() : base(null, new OfferAnalytics { source = "feed" })
			{
			}

			public void Answer(PurchaseResult result)
			{
				FinishPurchase(result);
			}

			protected override void BeginPurchase()
			{
				Begun++;
			}

			protected override void CancelPurchase()
			{
				Canceled++;
			}
		}

		[Fact]
		public void APurchaseBeginsOnceAndEndsWithTheFirstAnswer()
		{
			var purchase = new AnsweredPurchase();
			var results = new List<PurchaseResult>();
			purchase.Finished += (p, result, response) => results.Add(result);

			purchase.Launch();
			// The second Launch finds the purchase already running and does not call BeginPurchase
			// again.
			purchase.Launch();
			Assert.Equal(1, purchase.Begun);
			Assert.Equal(PurchaseState.Running, purchase.State);

			purchase.Answer(PurchaseResult.NotEnoughMoney);
			purchase.Answer(PurchaseResult.Success);
			// A Cancel after the purchase has finished does not reach CancelPurchase.
			purchase.Cancel();

			Assert.Equal(new[] { PurchaseResult.NotEnoughMoney }, results);
			Assert.Equal(PurchaseState.Finished, purchase.State);
			Assert.Equal(0, purchase.Canceled);
		}

		[Fact]
		public void ACanceledPurchaseEndsAsCanceledAndCannotBeLaunched()
		{
			var purchase = new AnsweredPurchase();
			var results = new List<PurchaseResult>();
			purchase.Finished += (p, result, response) => results.Add(result);

			purchase.Launch();
			purchase.Cancel();
			// After the cancel, the purchase does not begin again.
			purchase.Launch();

			Assert.Equal(new[] { PurchaseResult.Canceled }, results);
			Assert.Equal(1, purchase.Canceled);
			Assert.Equal(1, purchase.Begun);
		}
	}
}
