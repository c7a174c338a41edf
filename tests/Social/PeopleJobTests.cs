using System.Collections.Generic;
using System.IO;
using BattleMechs.Client.Api.V1.Squads2;
using Game.Core;
using Xunit;
using Zenject;
using static Tests.AppJobs;

namespace Tests.Social
{
	// The people jobs (squads, duels, friends, profiles, leagues, quests, the tutorial, the
	// laboratory, drones and promos), run as the program joins them: the host boots the app to the
	// Menu scene and the loaded player, the job goes through the managers and services the player
	// context holds, and the stand-in server answers with the replies written here.
	[Collection("Engine")]
	public class PeopleJobTests
	{
		/// <summary>The player of the shipped login reply.</summary>
		private const string Me = "standin-player-1";

		private static DiContainer BootMenu()
		{
			return AppJobs.BootMenu(() =>
			{
				SquadReplies();
				DuelReplies();
			});
		}

		/// <summary>
		/// Joins the hangar client to the stand-in server. (The menu context of the host's first
		/// load begins before the network manager is up, so its master-server search stops half
		/// begun and the client would wait on it for good.)
		/// </summary>
		private static void JoinHangar()
		{
			bool joined = false;
			ApplicationContext.HangarClient.ReconnectTo(GameServer.StandInServer.Host, AppJobs.Host.Server.Port, () => joined = true, null);
			Assert.True(RunUntil(() => joined), Log);
		}

		/// <summary>Writes the stand-in server's hangar reply to a route, as protobuf bytes.</summary>
		internal static void HangarReply<T>(string route, T message)
		{
			string file = Path.Combine(Replies, route.Replace('/', Path.DirectorySeparatorChar) + ".bin");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using (var stream = File.Create(file))
				ProtoBuf.Serializer.Serialize(stream, message);
		}

		private static Squad SquadOf(params string[] players)
		{
			var squad = new Squad { Slots = new List<Squad.Slot>() };
			foreach (string player in players)
				squad.Slots.Add(new Squad.OnlineMember { PlayerId = player });
			return squad;
		}

		private static BattleMechs.Client.Api.V1.Clans.PlayerProfile Profile(string id)
		{
			return new BattleMechs.Client.Api.V1.Clans.PlayerProfile { Player = new BattleMechs.Client.Api.V1.Players.Player { Id = id, Name = id } };
		}

		private static void SquadReplies()
		{
			string me = Me;
			HangarReply("squads-v2/create", new CreateSquadResponse { SquadId = "squad-1", State = SquadOf(me) });
			HangarReply("squads-v2/accept-invite", new JoinSquadResponse { State = SquadOf("p2", me) });
			HangarReply("squads-v2/get", new GetSquadResponse { State = SquadOf(me, "p2") });
			HangarReply("v1/player/get-player-info", new BattleMechs.Client.Api.V1.Clans.GetPlayersResponse
			{
				Players = new List<BattleMechs.Client.Api.V1.Clans.PlayerProfile> { Profile(me), Profile("p2") },
			});
			foreach (string route in new[] { "squads-v2/invite", "squads-v2/kick", "squads-v2/change-leader", "squads-v2/leave" })
				HangarReply(route, new BattleMechs.Client.Api.V1.Inbox.GetInboxResponse());
		}


		private static BattleMechs.Client.Api.V1.Duels.Duel DuelOf(string master, string opponent)
		{
			var duel = new BattleMechs.Client.Api.V1.Duels.Duel
			{
				MasterId = master,
				Team1 = new BattleMechs.Client.Api.V1.Duels.DuelTeam { LeaderId = master, Slots = new List<BattleMechs.Client.Api.V1.Duels.DuelTeam.Slot> { new BattleMechs.Client.Api.V1.Duels.DuelTeam.OnlineMember { PlayerId = master } } },
				Team2 = new BattleMechs.Client.Api.V1.Duels.DuelTeam { Slots = new List<BattleMechs.Client.Api.V1.Duels.DuelTeam.Slot>() },
			};
			if (opponent != null)
			{
				duel.Team2.LeaderId = opponent;
				duel.Team2.Slots.Add(new BattleMechs.Client.Api.V1.Duels.DuelTeam.OnlineMember { PlayerId = opponent });
			}
			return duel;
		}

		private static void DuelReplies()
		{
			HangarReply("v1/duels/create", new BattleMechs.Client.Api.V1.Duels.CreateDuelResponse { DuelId = "duel-1", State = DuelOf(Me, null) });
			HangarReply("v1/duels/accept-opponent-invite", new BattleMechs.Client.Api.V1.Duels.JoinDuelResponse { State = DuelOf("p2", Me) });
			foreach (string route in new[] { "v1/duels/invite-opponent", "v1/duels/ready", "v1/duels/leave" })
				HangarReply(route, new BattleMechs.Client.Api.V1.Inbox.GetInboxResponse());
		}

		[AppJob]
		public void ADuelIsCreatedAnOpponentInvitedAnInviteAcceptedTheTeamSetReadyAndLeft()
		{
			BootMenu();
			JoinHangar();
			DuelManager duels = PlayerContext.DuelManager;
			bool created = false, invited = false, joined = false, ready = false;
			int failures = 0;

			duels.CreateDuel(() => created = true, (s, c, m) => failures++);
			Assert.True(RunUntil(() => created || failures > 0), Log);
			Assert.True(DuelManager.HasValidDuel);
			Assert.Equal(DuelInfo.Role.DuelMaster, duels.Duel.MyRole);
			Assert.True(duels.Duel.CanAddOpponent);
			duels.SendOpponentInvite("p2", BattleMechs.Client.Api.V1.Duels.Relation.Friend, () => invited = true, (s, c, m) => failures++);
			Assert.True(RunUntil(() => invited || failures > 0), Log);

			duels.AcceptOpponentInvite("duel-2", () => joined = true, (s, c, m) => failures++);
			Assert.True(RunUntil(() => joined || failures > 0), Log);
			Assert.Equal("duel-2", duels.Duel.Id);
			Assert.Equal(DuelInfo.Role.TeamLeader, duels.Duel.MyRole);
			Assert.True(duels.CanSetReadyFlag);
			duels.SetReadyFlag(() => ready = true, (s, c, m) => failures++);
			Assert.True(RunUntil(() => ready || failures > 0), Log);

			duels.LeaveDuel();
			Assert.False(DuelManager.HasValidDuel);
			// Once the server lets the player go, the hangar client goes back to choose its server.
			Assert.True(RunUntil(() => ApplicationContext.HangarClient.State != HangarClientState.READY), Log);
			Assert.Equal(0, failures);
		}

		[AppJob]
		public void ASquadIsCreatedJoinedLedKickedAndLeft()
		{
			BootMenu();
			JoinHangar();
			ISquadManager squads = PlayerContext.SquadManager;
			int changed = 0, failures = 0;
			squads.OnSquadUpdated += () => changed++;
			bool created = false;

			squads.Create(() => created = true, (s, c, m) => failures++);
			Assert.True(RunUntil(() => (created && changed > 0) || failures > 0), Log);
			Assert.True(SquadManager.HasActiveSquad);
			Assert.Equal("squad-1", squads.Squad.SquadID);
			Assert.True(squads.Squad.IsLeader(Player.id));

			bool invited = false, led = false, kicked = false;
			squads.Invite("p2", Relation.Friend, () => invited = true, (s, c, m) => failures++);
			squads.Squad.ChangeLeader("p2", () => led = true, (s, c, m) => failures++);
			squads.Squad.Kick("p3", () => kicked = true, (s, c, m) => failures++);
			Assert.True(RunUntil(() => (invited && led && kicked) || failures > 0), Log);

			bool joined = false;
			squads.Join("squad-2", () => joined = true, (s, c, m) => failures++);
			Assert.True(RunUntil(() => joined || failures > 0), Log);
			Assert.Equal("squad-2", squads.Squad.SquadID);
			Assert.False(squads.Squad.IsLeader(Player.id));

			bool left = false;
			squads.Leave(() => left = true, () => failures++);
			Assert.True(RunUntil(() => left || failures > 0), Log);
			Assert.Equal(0, failures);
			Assert.False(SquadManager.HasActiveSquad);
			Assert.NotEqual(HangarClientState.READY, ApplicationContext.HangarClient.State);
		}
	}

	[Collection("Engine")]
	public class PeopleJobProcessTests
	{
		[Fact]
		public void ThePeopleJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(PeopleJobTests));
		}
	}
}
