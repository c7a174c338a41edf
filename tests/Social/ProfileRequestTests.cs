using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Offer;
using Xunit;

namespace Tests.Social
{
	/// <summary>
	/// The profile-server jobs of this part, each through its resource as RestApiClient holds it,
	/// against the stand-in server with the reply the test writes.
	/// </summary>
	[Collection("Engine")]
	public class ProfileRequestTests
	{
		public ProfileRequestTests()
		{
			ProfileServer.StartRequests();
		}

		[Fact]
		public void ARouteTheServerRefusesEndsInTheErrorCallbackWithItsCode()
		{
			ProfileServer.Reply("quest/clicklink", new ErrorMessage { error = "no such link", code = "NOT_ENOUGH" }, 409);
			BeanWithId clicked = null;
			int status = 0;
			ResponseError code = default(ResponseError);

			RestApiClient.QuestResource.ClickLink("q1", "link", r => clicked = r, (s, c, m) => { status = s; code = c; });
			ProfileServer.RunUntil(() => status != 0 || clicked != null);

			Assert.Null(clicked);
			Assert.Equal(409, status);
			Assert.Equal(ResponseError.MESSAGE_CONTAINS_ERROR, code);
		}

		[Fact]
		public void FriendsAreFoundByTheirIdentities()
		{
			ProfileServer.Reply("friend/find", new FriendList
			{
				friends = new Collection<Friend> { new Friend { playerId = "p2", name = "Wingman", level = 7 } }
			});
			Collection<Friend> friends = null;
			int failures = 0;

			RestApiClient.FriendResource.Find(new List<Identity> { new Identity("FB", "fb-2") }, f => friends = f, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => friends != null || failures > 0);

			Assert.Equal(0, failures);
			Friend friend = Assert.Single(friends);
			Assert.Equal("Wingman", friend.name);
			Assert.Equal(7, friend.level);
		}

		[Fact]
		public void ARouteWithNoReplyEndsAsPageNotFound()
		{
			int status = 0;
			ResponseError code = default(ResponseError);
			bool answered = false;

			RestApiClient.PlayerResource.PlayerViewInfo("nobody-" + System.Guid.NewGuid().ToString("N"), v => answered = true, (s, c, m) => { status = s; code = c; });
			ProfileServer.RunUntil(() => status != 0 || answered);

			Assert.False(answered);
			Assert.Equal(404, status);
			Assert.Equal(ResponseError.PAGE_NOT_FOUND, code);
		}
	}
}
