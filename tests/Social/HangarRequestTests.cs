using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Communication;
using BattleMechs.Client.Api.V1.Duels;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Api.V1.Squads2;
using BattleMechs.Client.Api.V1.Support;
using BattleMechs.Client.Message;
using Game.Core;
using GameServer;
using Xunit;

namespace Tests.Social
{
	/// <summary>
	/// The hangar-server jobs of this part: the hangar client joins the stand-in server, then each
	/// request goes through its resource and comes back with the reply the test writes.
	/// </summary>
	[Collection("Engine")]
	public class HangarRequestTests
	{
		public HangarRequestTests()
		{
			ProfileServer.StartRequests();
			ApplicationContext.HangarClient = new HangarClient();
			ApplicationContext.HangarClient.Begin();
			bool joined = false, failed = false;
			ApplicationContext.HangarClient.ReconnectTo(StandInServer.Host, ProfileServer.Port, () => joined = true, r => failed = true);
			ProfileServer.RunUntil(() => joined || failed);
			Assert.True(joined);
		}

		[Fact]
		public void TheSupportInfoComesBack()
		{
			ProfileServer.HangarReply("v1/support/info", new GetPlayerSupportInfoResponse
			{
				Info = new PlayerSupportInfo { Tags = new[] { "vip" } }
			});
			GetPlayerSupportInfoResponse info = null;
			int failures = 0;

			RestApiClient.PlayerResource.RequestSupportMeta(i => info = i, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => info != null || failures > 0);

			Assert.Equal(0, failures);
			Assert.Equal(new[] { "vip" }, info.Info.Tags);
		}

		[Fact]
		public void AClanIsCreatedFoundByNameAndLeft()
		{
			ProfileServer.HangarReply("v1/clan/create", new CreateClanResponse
			{
				Clan = new ClanWithParticipants { Id = 7, Name = "Iron Wolves", Abbreviation = "IW" }
			});
			ProfileServer.HangarReply("v1/clan/lookup", new GetClansByNameResponse
			{
				Clans = new Collection<Clan> { new Clan { Id = 7, Name = "Iron Wolves", ParticipantsCount = 1 } }
			});
			ProfileServer.EmptyHangarReply("v1/clan/leave");
			CreateClanResponse created = null;
			GetClansByNameResponse found = null;
			bool left = false;
			int failures = 0;

			var command = new CreateClanCommand { ClanName = "Iron Wolves", ClanAbbreviation = "IW", ClanSlogan = "Together" };
			RestApiClient.ClanResource.CreateClan(command, c => created = c, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => created != null || failures > 0);
			RestApiClient.ClanResource.FindByName(0, 10, "Iron", null, f => found = f, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => found != null || failures > 0);
			RestApiClient.ClanResource.LeaveClan(() => left = true, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => left || failures > 0);

			Assert.Equal(0, failures);
			Assert.Equal(7, created.Clan.Id);
			Assert.Equal("Iron Wolves", Assert.Single(found.Clans).Name);
			Assert.True(left);
		}

		[Fact]
		public void TheInboxIsFetchedReadAndEmptied()
		{
			ProfileServer.HangarReply("inbox-v1/GetInbox", new List<ChannelMessageEnvelop>
			{
				new ChannelMessageEnvelop { Id = "mail-1", Data = new byte[] { 1, 2 } }
			});
			ProfileServer.EmptyHangarReply("inbox-v1/MarkAsReaded");
			ProfileServer.EmptyHangarReply("inbox-v1/Remove");
			List<ChannelMessageEnvelop> inbox = null;
			bool read = false, removed = false;
			int failures = 0;

			RestApiClient.CommunicationResource.GetInboxMessages(10, null, null, null, m => inbox = new List<ChannelMessageEnvelop>(m), (s, c, m) => failures++);
			ProfileServer.RunUntil(() => inbox != null || failures > 0);
			var ids = new List<string> { inbox[0].Id };
			RestApiClient.CommunicationResource.MarkMessagesAsRead(ids, () => read = true, (s, c, m) => failures++);
			RestApiClient.CommunicationResource.RemoveInboxMessages(ids, () => removed = true, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => (read && removed) || failures > 0);

			Assert.Equal(0, failures);
			Assert.Equal("mail-1", Assert.Single(inbox).Id);
			Assert.True(read);
			Assert.True(removed);
		}

		[Fact]
		public void ARouteTheHangarDoesNotKnowEndsInTheErrorCallback()
		{
			int status = 0;
			bool left = false;

			RestApiClient.DuelsResource.SetTeamReadyFlag("no-such-duel", () => left = true, (s, c, m) => status = s);
			ProfileServer.RunUntil(() => status != 0 || left);

			Assert.False(left);
			Assert.Equal(404, status);
		}

		[Fact]
		public void ClanPropertiesAreValidatedAndATakenNameIsReported()
		{
			ProfileServer.HangarReply("v1/clan/validate_properties", new ValidateClanPropertiesResponse
			{
				NameValidationResult = ClanValidationResult.NonUnique,
				AbbreviationValidationResult = ClanValidationResult.Valid,
				SloganValidationResult = ClanValidationResult.Valid
			});
			ValidateClanPropertiesResponse validated = null;
			int failures = 0;

			RestApiClient.ClanResource.ValidateClanProperties("IW", "Iron Wolves", "Together", v => validated = v, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => validated != null || failures > 0);

			Assert.Equal(0, failures);
			Assert.Equal(ClanValidationResult.NonUnique, validated.NameValidationResult);
			Assert.Equal(ClanValidationResult.Valid, validated.AbbreviationValidationResult);
		}

	}
}
