/*
 * Checks that a purchase payload survives a serialize and deserialize round trip with its offer
 * analytics, that reading the text "null" gives empty identifiers with no analytics, and which
 * identifier the analytics string reports.
 */
using BattleMechs.Client.Message.Offer;
using UnityEngine;
using Xunit;

namespace Tests.Social
{
	/// <summary>
	/// The payload a bank or offer purchase keeps until the server has registered it.
	/// </summary>
	[Collection("Engine")]
	public class PurchasePayloadTests
	{
		public PurchasePayloadTests()
		{
			// Every test starts from a reset engine loop, and the Engine collection keeps these
			// classes from running in parallel with one another.
			EngineLoop.Reset();
		}

		[Fact]
		public void APayloadReadsBackWithItsOfferAnalytics()
		{
			var payload = new PurchasePayload("mate", "battle-7", "offer",
				new OfferAnalytics { discount = 25, feedPosition = 2, popupId = "p1", source = "feed" });

			// Each field asserted below has to survive the trip through the serialized string.
			PurchasePayload back = PurchasePayload.Deserialize(payload.Serialize());

			Assert.Equal("mate", back.ClanmateId);
			Assert.Equal("battle-7", back.BattleId);
			Assert.Equal("offer", back.Source);
			Assert.Equal(25, back.OfferAnalytics.discount);
			Assert.Equal(2, back.OfferAnalytics.feedPosition);
			Assert.Equal("p1", back.OfferAnalytics.popupId);
		}

		[Fact]
		public void NothingToReadGivesAnEmptyPayload()
		{
			// With the text "null" as input, the ids come back as empty strings rather than null,
			// while the analytics stay null.
			PurchasePayload back = PurchasePayload.Deserialize("null");

			Assert.Equal(string.Empty, back.ClanmateId);
			Assert.Equal(string.Empty, back.BattleId);
			Assert.Null(back.OfferAnalytics);
		}

		[Fact]
		public void AnalyticsNameTheClanmateFirstThenTheBattle()
		{
			// The clanmate id wins whenever it is non-empty, and the battle id is used only when
			// the clanmate id is empty. A default payload gives an empty string.
			Assert.Equal("mate", new PurchasePayload("mate", "battle", "bank").AnalyticsPayload);
			Assert.Equal("battle", new PurchasePayload("", "battle", "bank").AnalyticsPayload);
			Assert.Equal("mate", new PurchasePayload("mate", "", "bank").AnalyticsPayload);
			Assert.Equal(string.Empty, new PurchasePayload().AnalyticsPayload);
		}
	}
}
