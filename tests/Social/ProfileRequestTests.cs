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
		public void TheTutorialIsFinishedAndThePlayerComesBack()
		{
			ProfileServer.Reply("player/finishtutorial", new FullPlayer { name = "Pilot" });
			FullPlayer player = null;
			int failures = 0;

			RestApiClient.PlayerResource.FinishTutorial(p => player = p, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => player != null || failures > 0);

			Assert.Equal(0, failures);
			Assert.Equal("Pilot", player.name);
		}

		[Fact]
		public void QuestsAreListedAndOneIsFinished()
		{
			ProfileServer.Reply("quest/list", new QuestList
			{
				freeSkips = 2,
				quests = new Collection<QuestInfo> { new QuestInfo { id = "q1", name = "Win" } }
			});
			ProfileServer.Reply("quest/finish", new QuestEndResult { hardMoney = 5, freeSkips = 2 });
			QuestList quests = null;
			QuestEndResult finished = null;
			int failures = 0;

			RestApiClient.QuestResource.List(l => quests = l, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => quests != null || failures > 0);
			RestApiClient.QuestResource.Finish(quests.quests[0].id, r => finished = r, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => finished != null || failures > 0);

			Assert.Equal(0, failures);
			Assert.Equal(2, quests.freeSkips);
			Assert.Equal(5, finished.hardMoney);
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
		public void AProfileIsViewedAndARenameIsRefusedWithItsReason()
		{
			ProfileServer.Reply("player/viewinfo/p2", new PlayerViewMessage { name = "Wingman" });
			ProfileServer.Reply("player/renameuniq", new RenameResponse { errors = new Collection<RenameError> { RenameError.Notunique } });
			PlayerViewMessage viewed = null;
			RenameResponse renamed = null;
			int failures = 0;

			RestApiClient.PlayerResource.PlayerViewInfo("p2", v => viewed = v, (s, c, m) => failures++);
			RestApiClient.PlayerResource.Rename("Wingman", r => renamed = r, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => (viewed != null && renamed != null) || failures > 0);

			Assert.Equal(0, failures);
			Assert.Equal("Wingman", viewed.name);
			Assert.Equal(RenameError.Notunique, Assert.Single(renamed.errors));
		}

		[Fact]
		public void TheLaboratoryIsFetched()
		{
			ProfileServer.Reply("lab/get", new LaboratoryMessage { badge = 2, critMultiplier = 1.5 });
			LaboratoryMessage lab = null;
			int failures = 0;

			RestApiClient.LabResource.GetLab(l => lab = l, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => lab != null || failures > 0);

			Assert.Equal(0, failures);
			Assert.Equal(2, lab.badge);
			Assert.Equal(1.5, lab.critMultiplier);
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

		[Fact]
		public void AQuestIsMarkedReadAndAnotherSkipped()
		{
			ProfileServer.Reply("quest/mark-as-read", new QuestInfo { id = "q2", firstReadTime = 1000 });
			ProfileServer.Reply("quest/skip", new QuestEndResult { freeSkips = 1 });
			QuestInfo read = null;
			QuestEndResult skipped = null;
			int failures = 0;

			RestApiClient.QuestResource.MarkAsRead("q2", q => read = q, (s, c, m) => failures++);
			RestApiClient.QuestResource.Skip("q3", "quests", r => skipped = r, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => (read != null && skipped != null) || failures > 0);

			Assert.Equal(0, failures);
			Assert.Equal(1000, read.firstReadTime);
			Assert.Equal(1, skipped.freeSkips);
		}

		[Fact]
		public void TheActiveDronesAreListed()
		{
			ProfileServer.Reply("dron/active", new AllDronsInfoMessage
			{
				drons = new Collection<DronInfoMessage> { new DronInfoMessage { id = "d1", dronType = "miner", hardPerPeriod = 3 } }
			});
			AllDronsInfoMessage drones = null;
			int failures = 0;

			RestApiClient.DronResource.Active(d => drones = d, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => drones != null || failures > 0);

			Assert.Equal(0, failures);
			DronInfoMessage drone = Assert.Single(drones.drons);
			Assert.Equal("miner", drone.dronType);
			Assert.Equal(3, drone.hardPerPeriod);
		}
	}
}
