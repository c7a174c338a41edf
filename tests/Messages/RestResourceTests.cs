/*
 * Each test registers a reply for a route on RestServer, calls a resource, and waits in Await.
 * Await hooks Then and Catch on the returned promise and pumps RestServer.RunUntil until one of
 * them fires. Failures are handed back through the out parameter, so success and each error
 * mapping can be checked on the same path.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Chest;
using BattleMechs.Client.Message.Gacha;
using BuildSettings;
using RestClient;
using Xunit;

namespace Tests.Messages
{
	/// <summary>
	/// Resource calls answered by the profile server stand-in through WWWTask and the tasks
	/// manager: the reply is read back into the message the call names, and error replies reach
	/// the error path with the ResponseError the client maps them to.
	/// </summary>
	[Collection("Engine")]
	public class RestResourceTests
	{
		public RestResourceTests()
		{
			// Runs once for every test, since xUnit creates a new instance per test.
			RestServer.Start();
		}

		private static T Await<T>(RSG.IPromise<T> promise, out Exception error)
		{
			T result = default(T);
			bool settled = false;
			Exception failure = null;
			// Both branches set settled, so the wait ends on success or on failure. On failure the
			// result stays at its default.
			promise.Then(value => { result = value; settled = true; })
				.Catch(e => { failure = e; settled = true; });
			// RunUntil returns false if the promise never settles, which fails the test with this
			// message.
			Assert.True(RestServer.RunUntil(() => settled), "no answer from the server");
			error = failure;
			return result;
		}

		[Fact]
		public void GachaListIsReadBackIntoTheSettingsMessage()
		{
			RestServer.Reply("gacha/container/list/winter-fest", new GachaClientSettings
			{
				Gachas = new Collection<GachaContainerSettings>
				{
					new GachaContainerSettings { Id = "gold-box", Name = "Gold", Order = 2, OpenPrice = new IdWithLong { id = "hard", value = 150 } },
					new GachaContainerSettings { Id = "iron-box", Name = "Iron", Order = 1 }
				}
			});

			Exception error;
			GachaClientSettings settings = Await(new GachaResource().GetGachas("winter-fest"), out error);

			Assert.Null(error);
			// The list is read back in the order sent, not sorted by Order: gold-box, with Order
			// 2, stays first.
			Assert.Equal(2, settings.Gachas.Count);
			Assert.Equal("gold-box", settings.Gachas[0].Id);
			Assert.Equal(2, settings.Gachas[0].Order);
			Assert.Equal(150, settings.Gachas[0].OpenPrice.value);
			Assert.Equal("Iron", settings.Gachas[1].Name);
		}

		[Fact]
		public void PostBodyIsTheMessageAsPlainUtf8Xml()
		{
			string body = AbstractResource.Serialize(new GachaOpenMessage { ContainerId = "gold-box", Count = 2 });

			Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>", body);
			Assert.Contains("<GachaOpenMessage>", body);
			Assert.Contains("<ContainerId>gold-box</ContainerId>", body);
			Assert.Contains("<Count>2</Count>", body);
			// The body carries the XML declaration but no namespace attributes.
			Assert.DoesNotContain("xmlns", body);
		}

		[Fact]
		public void GachaOpenPostsAtLeastOneAndReadsTheReward()
		{
			RestServer.Reply("gacha/container/open", new PlayerRewardMessage { hardCount = 75, softCount = 1200 });
			var request = new GachaOpenMessage { ContainerId = "gold-box", HappeningId = "winter-fest", Count = 0 };

			Exception error;
			PlayerRewardMessage reward = Await(new GachaResource().OpenGachaContainer(request), out error);

			Assert.Null(error);
			// A Count of 0 is raised to 1 on the request object itself before it is sent.
			Assert.Equal(1, request.Count);
			Assert.Equal(75, reward.hardCount);
			Assert.Equal(1200, reward.softCount);
		}

		[Fact]
		public void ChestStatusPostIsAnsweredWithTheStatusMessage()
		{
			RestServer.Reply("chest/regular/status", new RegularChestStatusMessage { Division = new IdWithLong { id = "bronze", value = 3 } });

			Exception error;
			RegularChestStatusMessage status = Await(new ChestResource().GetChestStatus(), out error);

			Assert.Null(error);
			Assert.Equal("bronze", status.Division.id);
			Assert.Equal(3, status.Division.value);
		}

		[Fact]
		public void ConflictReplyRejectsWithTheServersErrorMessage()
		{
			RestServer.Reply("gacha/container/list/closed-fest", new ErrorMessage { code = "CLOSED_FOR_PLAYER", message = "closed" }, 409);

			Exception error;
			Await(new GachaResource().GetGachas("closed-fest"), out error);

			// A 409 reply with an error body rejects with MESSAGE_CONTAINS_ERROR, keeps the
			// status, and passes on the server's own code.
			var failure = Assert.IsType<ResourceException>(error);
			Assert.Equal(409, failure.Status);
			Assert.Equal(ResponseError.MESSAGE_CONTAINS_ERROR, failure.Code);
			Assert.Equal("CLOSED_FOR_PLAYER", failure.ErrorMessage.code);
		}

		[Fact]
		public void ErrorBodyInAnOkReplyMapsToItsCode()
		{
			RestServer.Reply("gacha/container/list/poor-fest", new ErrorMessage { code = "NOT_ENOUGH", message = "no gold" });

			Exception error;
			Await(new GachaResource().GetGachas("poor-fest"), out error);

			// With no status given the reply is 200. The error body's code NOT_ENOUGH becomes the
			// ResponseError.
			var failure = Assert.IsType<ResourceException>(error);
			Assert.Equal(200, failure.Status);
			Assert.Equal(ResponseError.NOT_ENOUGH, failure.Code);
			Assert.Equal("no gold", failure.ErrorMessage.message);
		}

		[Fact]
		public void OkReplyToARequestWithoutDataWhoseBodyIsNoErrorMessageReachesTheErrorPath()
		{
			RestServer.Reply("offer/mark-as-read", new BattleMechs.Client.Message.Offer.OfferListMessage());

			ResponseError? failed = null;
			// This resource uses success and failure callbacks instead of a promise. The failure
			// callback records the code, and the loop below pumps until it has one.
			new OfferResource().MarkAsRead(null, null, _ => { }, (status, code, message) => failed = code);

			Assert.True(RestServer.RunUntil(() => failed != null), "no answer from the server");
			// A body that is not an ErrorMessage, sent to a call expecting no data, takes the
			// error path with DEFAULT.
			Assert.Equal(ResponseError.DEFAULT, failed);
		}

		[Fact]
		public void ReplyNotSignedWithTheBuildKeyIsRejected()
		{
			RestServer.Reply("gacha/container/list/forged-fest", new GachaClientSettings());
			var config = BuildInfo.CurrentConfig;
			string lastPart = config.ProfileD;
			// Appending to ProfileD makes the reply fail the client's check, which maps to
			// INCORRECT_DICTIONARY. The config is shared, so the finally block restores the value.
			config.ProfileD = lastPart + "-other";
			try
			{
				Exception error;
				Await(new GachaResource().GetGachas("forged-fest"), out error);

				var failure = Assert.IsType<ResourceException>(error);
				Assert.Equal(200, failure.Status);
				Assert.Equal(ResponseError.INCORRECT_DICTIONARY, failure.Code);
			}
			finally
			{
				config.ProfileD = lastPart;
			}
		}

		[Fact]
		public void RouteWithoutReplyIsPageNotFound()
		{
			Exception error;
			// No reply was registered for this route, so the server answers 404 and the client
			// maps it to PAGE_NOT_FOUND.
			Await(new GachaResource().GetGachas("no-such-fest"), out error);

			var failure = Assert.IsType<ResourceException>(error);
			Assert.Equal(404, failure.Status);
			Assert.Equal(ResponseError.PAGE_NOT_FOUND, failure.Code);
		}
	}
}
