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
		public void TheLeagueDivisionsAreListed()
		{
			ProfileServer.HangarReply("leagues/GetDivisions", new List<DivisionInfo>
			{
				new DivisionInfo { League = "bronze", Number = 1, ScoresStart = 0, ScoresEnd = 100, RewardSoft = 50 }
			});
			List<DivisionInfo> divisions = null;
			int failures = 0;

			RestApiClient.LeagueResource.GetDivisions(d => divisions = d, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => divisions != null || failures > 0);

			Assert.Equal(0, failures);
			DivisionInfo division = Assert.Single(divisions);
			Assert.Equal("bronze", division.League);
			Assert.Equal(50, division.RewardSoft);
		}

		[Fact]
		public void ADuelIsCreatedAndLeft()
		{
			ProfileServer.HangarReply("v1/duels/create", new CreateDuelResponse { DuelId = "duel-1" });
			ProfileServer.EmptyHangarReply("v1/duels/leave");
			CreateDuelResponse created = null;
			bool left = false;
			int failures = 0;

			RestApiClient.DuelsResource.CreateDuel(d => created = d, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => created != null || failures > 0);
			RestApiClient.DuelsResource.LeaveDuel(created.DuelId, () => left = true, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => left || failures > 0);

			Assert.Equal(0, failures);
			Assert.Equal("duel-1", created.DuelId);
			Assert.True(left);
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
		public void ASquadIsCreatedAndLeft()
		{
			ProfileServer.HangarReply("squads-v2/create", new CreateSquadResponse { SquadId = "squad-1" });
			ProfileServer.EmptyHangarReply("squads-v2/leave");
			var squads = new SquadResources();
			CreateSquadResponse created = null;
			bool left = false, failed = false;

			squads.Create(3, c => created = c, (s, c, m) => failed = true);
			ProfileServer.RunUntil(() => created != null || failed);
			new LeaveSquadTask(created.SquadId, squads, () => left = true, () => failed = true).Execute();
			ProfileServer.RunUntil(() => left || failed);

			Assert.False(failed);
			Assert.Equal("squad-1", created.SquadId);
			Assert.True(left);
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

		[Fact]
		public void ADuelOpponentIsInvitedTheInviteAcceptedAndTheTeamSetReady()
		{
			ProfileServer.EmptyHangarReply("v1/duels/invite-opponent");
			ProfileServer.HangarReply("v1/duels/accept-opponent-invite", new JoinDuelResponse());
			ProfileServer.EmptyHangarReply("v1/duels/ready");
			bool invited = false, ready = false;
			JoinDuelResponse joined = null;
			int failures = 0;

			RestApiClient.DuelsResource.CreateOpponentInvite("duel-1", "p2", BattleMechs.Client.Api.V1.Duels.Relation.Friend, () => invited = true, (s, c, m) => failures++);
			RestApiClient.DuelsResource.AcceptOpponentInvite("duel-1", j => joined = j, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => (invited && joined != null) || failures > 0);
			RestApiClient.DuelsResource.SetTeamReadyFlag("duel-1", () => ready = true, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => ready || failures > 0);

			Assert.Equal(0, failures);
			Assert.True(invited);
			Assert.NotNull(joined);
			Assert.True(ready);
		}

		[Fact]
		public void ASquadMateIsInvitedMadeLeaderAndKicked()
		{
			ProfileServer.EmptyHangarReply("squads-v2/invite");
			ProfileServer.EmptyHangarReply("squads-v2/change-leader");
			ProfileServer.EmptyHangarReply("squads-v2/kick");
			var squads = new SquadResources();
			bool invited = false, led = false, kicked = false;
			int failures = 0;

			squads.Invite("p2", "squad-1", BattleMechs.Client.Api.V1.Squads2.Relation.ClanMember, () => invited = true, (s, c, m) => failures++);
			squads.ChangeLeader("squad-1", "p2", () => led = true, (s, c, m) => failures++);
			squads.Kick("squad-1", "p3", () => kicked = true, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => (invited && led && kicked) || failures > 0);

			Assert.Equal(0, failures);
			Assert.True(invited && led && kicked);
		}

		[Fact]
		public void TheEndOfSeasonRewardIsFetched()
		{
			ProfileServer.HangarReply("leagues/GetEndSeasonTransaction", new EndSeasonTransaction
			{
				PreviousSeasonDivision = new DivisionInfo { League = "silver", Number = 2, RewardHard = 20 }
			});
			EndSeasonTransaction reward = null;
			int failures = 0;

			RestApiClient.LeagueResource.GetEndSeasonTransaction(r => reward = r, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => reward != null || failures > 0);

			Assert.Equal(0, failures);
			Assert.Equal("silver", reward.PreviousSeasonDivision.League);
			Assert.Equal(20, reward.PreviousSeasonDivision.RewardHard);
		}
	}
}
