using System.IO;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Matchmaking2;
using ExitGames.Client.Photon;
using Game.Core;
using Game.Match;
using Host;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Battle
{
	// The online match jobs, run as the program joins them: the menu's matchmaking joins the
	// hangar's queue (the stand-in server answers), the hangar server's room notice sends the
	// player to the match's location, and the match joins its room, which the Photon stand-in makes
	// in this process (the player is its master client). Where the game server would answer an
	// RPC, the test sends the server's RPC to the match's view.
	[Collection("Engine")]
	public class OnlineMatchJobTests
	{
		public const string RoomId = "room-1";

		private static void Replies()
		{
			string garage = File.ReadAllText(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml"));
			garage = garage.Replace("<mechs />", "<mechs><MechMessage><hangarSlot>0</hangarSlot><id>mech-1</id><itemId>" + GameHost.MechType
				+ "</itemId><level>1</level><rank>1</rank><presetIndex>0</presetIndex><slots /></MechMessage></mechs>");
			File.WriteAllText(Path.Combine(AppJobs.Replies, "garagewithtypes2.xml"), garage);
			File.WriteAllText(Path.Combine(AppJobs.Replies, "garage2.xml"), garage);
			ReplyHangar("matchmaking/join", new JoinMatchmakingResponse { MillisTillEstimatedMatchingFinish = 1000 });
			ReplyHangar("matchmaking/leave", "");
			// The game server's answer to the room's join: the player's mechs in this match, with their
			// weapons.
			ReplyHangar("room/join", new BattleMechs.Client.Game.PlayerGameInfo
			{
				MechsPresets = new System.Collections.Generic.List<BattleMechs.Client.Message.Preset>
				{
					new BattleMechs.Client.Message.Preset
					{
						Mechs = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.PresetMech>
						{
							new BattleMechs.Client.Message.PresetMech { Id = "mech-1", ItemId = GameHost.MechType, Level = 1, Rank = 1, PresetIndex = 0, SlotNumber = 0, IsAlive = true,
								Equip = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.PresetMechEquip> { new BattleMechs.Client.Message.PresetMechEquip { ItemId = "gun", Level = 1, Rank = 1 } } },
						},
					},
				},
			});
		}

		// As the hangar server pushes it after the queue's join: the room the matchmaker made, as a
		// notification event.
		private static void RoomCreatedOnJoin()
		{
			var notice = new BattleMechs.Client.Message.GameRoomCreated
			{
				GameRoom = new GameRoomInfo { GameId = RoomId, GameMode = GameMode.KOTH, GameType = GameType.Regular, Location = GameHost.OnlineLocation, TeamIndex = 0, UdpAddress = "127.0.0.1:" + AppJobs.Host.Server.Port },
			};
			ReplyHangar("matchmaking/join.event." + (int)NotificationType.GameRoomCreated, notice);
		}

		private static MatchMakingController _matchmaking;

		private static KOHMatch ConnectedMatch()
		{
			AppJobs.BootMenu(Replies);
			if (Match.instance == null)
			{
				// Back in the menu after a match, once its context has begun again.
				Assert.True(RunUntil(() => MenuContext.MatchmakingController != _matchmaking), Log);
				_matchmaking = MenuContext.MatchmakingController;
				RoomCreatedOnJoin();
				MenuContext.MatchmakingController.GameType = GameType.Regular;
				MenuContext.MatchmakingController.StartMatchmaking();
				MatchMakingController matchmaking = MenuContext.MatchmakingController;
				Assert.True(RunUntil(() => matchmaking.State == MatchmakerState.Joined || matchmaking.State == MatchmakerState.GoingToMatch), Log);
			}
			Assert.True(RunUntil(() => Match.instance is KOHMatch && ((KOHMatch)Match.instance).isConnected), Log);
			return (KOHMatch)Match.instance;
		}

		// The match's own view, where the game server's RPCs arrive.
		private static PhotonView MatchView
		{
			get { return PhotonView.Find(PhotonNetwork.MAX_VIEW_IDS - 1); }
		}

		// The player's mech in the started match: the spawn panel's presenter spawns the only mech,
		// and the game server grants the first base.
		private static Mech SpawnedPlayer()
		{
			ConnectedMatch();
			if (!(Game.Actor.PlayerActor.instance is Mech))
			{
				MatchContext.SpawnService.MatchGarageLoadedMessage(new MatchGarageLoadedMessage());
				MatchView.RPC("SpawnPointResponseV2", PhotonTargets.All, "base", 0);
			}
			Assert.True(RunUntil(() => Game.Actor.PlayerActor.instance is Mech), Log);
			return (Mech)Game.Actor.PlayerActor.instance;
		}

		[AppJob]
		public void AnOnlineMatchJoinsItsRoomAndThePlayersMechIsInstantiatedOnTheNetwork()
		{
			KOHMatch match = ConnectedMatch();

			Assert.Equal(GameHost.OnlineLocation, SceneManager.GetActiveScene().name);
			Assert.Equal(RoomId, match.MatchId);
			Assert.Equal(RoomId, PhotonNetwork.room.name);
			Assert.True(PhotonNetwork.isMasterClient);

			Mech mech = SpawnedPlayer();
			var view = mech.GetComponent<PhotonView>();
			Assert.Equal(PhotonNetwork.player, view.owner);
			Assert.True(view.isMine);
			Assert.Contains(mech, match.team.Members);
		}

		[AppJob]
		public void TheServersHpUpdateIsExecutedOnThePlayersMechView()
		{
			Mech mech = SpawnedPlayer();
			var damage = Game.Common.Iface.FindIface<Game.Damage.IDamageController>(mech);
			Assert.Equal(100, damage.hp);

			// The game server's HP update after a hit, sent to the mech's view.
			mech.GetComponent<PhotonView>().RPC("RemoteUpdateHpV2", PhotonTargets.All, 0, 60f, 100f, new int[0]);

			Assert.Equal(60, damage.hp);
		}

		[AppJob]
		public void TheMatchOutlastsItsPingChecksAndTheServersFinishMessageEndsItWithItsResult()
		{
			KOHMatch match = ConnectedMatch();
			Assert.True(RunUntil(() => match.matchState == MatchState.InProgress), Log);
			Room room = PhotonNetwork.room;

			// The game server answers each ping: past six checks (18 s) the match is still in its room.
			float until = UnityEngine.Time.time + 35;
			Assert.True(RunUntil(() => !match.isConnected || UnityEngine.Time.time > until, 1200), Log);
			Assert.True(match.isConnected);
			Assert.Same(room, PhotonNetwork.room);

			// The game server's finish: the player's team lost on scores.
			MatchView.RPC("BattleFinishedV2", PhotonTargets.All, (byte)KOHGame.FinishReason.Scores, (byte)BattleMechs.Client.Game.FinishResult.Lose, 2);

			Assert.Equal(MatchState.Defeat, match.matchState);
			Assert.Equal(KOHGame.FinishReason.Scores, match.kohGame.finishReason);
			Assert.IsType<Game.Logger.KOHLogger>(ApplicationContext.MatchStorage.LastMatchInfo);
			Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && Match.instance == null), Log);
			Assert.Equal(MatchState.Defeat, match.matchState);
			Assert.Null(PhotonNetwork.room);
		}

		[AppJob]
		public void WhenTheConnectionDropsTheMatchJoinsItsRoomAgain()
		{
			KOHMatch match = ConnectedMatch();
			Room room = PhotonNetwork.room;

			// As the connection check does after six missed pings.
			PhotonNetwork.Disconnect();

			Assert.True(RunUntil(() => !match.isConnected), Log);
			Assert.True(RunUntil(() => match.isConnected), Log);
			Assert.Equal(RoomId, PhotonNetwork.room.name);
			Assert.NotSame(room, PhotonNetwork.room);
			Assert.Same(match, Match.instance);
		}
	}

	[Collection("Engine")]
	public class OnlineMatchJobProcessTests
	{
		[Fact]
		public void TheOnlineMatchJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(OnlineMatchJobTests));
		}
	}
}
