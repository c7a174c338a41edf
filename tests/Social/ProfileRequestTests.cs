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
	}
}
