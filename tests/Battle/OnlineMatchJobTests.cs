using System.IO;
using System.Linq;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Matchmaking2;
using ExitGames.Client.Photon;
using Game.Core;
using Game.Match;
using Game.Network;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.AppJobs;
using MatchType = Game.Match.MatchType;

namespace Tests.Battle
{
	// The online match jobs, run as the program joins them: the play button's matchmaking joins
	// the hangar's queue (the stand-in server answers), the hangar server's room notice sends the
	// player to the match's location, and the match joins its room, which the Photon stand-in makes
	// in this process (the player is its master client; its game server answers pings and spawn
	// requests). Where the game server would send an RPC of its own, the test sends it to the
	// match's view.
	[Collection("Engine")]
	public class OnlineMatchJobTests
	{
		public const string RoomId = "room-1";

		internal static void Replies()
		{
			string garage = File.ReadAllText(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml"));
			// The server's custom params have a new player's wait for a match show the preloader tutorial.
			garage = garage.Replace("<ShowPreloaderTutorial>false<", "<ShowPreloaderTutorial>true<").Replace("<mechs />", "<mechs><MechMessage><hangarSlot>0</hangarSlot><id>mech-1</id><itemId>" + GameHost.MechType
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

		// As the hangar server pushes it after the queue's join: the room the matchmaker made for a
		// match of the mode, as a notification event.
		private static void RoomCreatedOnJoin(GameMode mode)
		{
			var notice = new BattleMechs.Client.Message.GameRoomCreated
			{
				GameRoom = new GameRoomInfo { GameId = RoomId, GameMode = mode, GameType = GameType.Regular, Location = GameHost.OnlineLocation, TeamIndex = 0, UdpAddress = "127.0.0.1:" + AppJobs.Host.Server.Port },
			};
			ReplyHangar("matchmaking/join.event." + (int)NotificationType.GameRoomCreated, notice);
		}

		private static MatchMakingController _matchmaking;

		// The connected online match of the mode, the running one or a new one that the play
		// button starts (a running match of another kind ends first, at the server's finish). The
		// play button shows the matchmaking screen, whose view starts the matchmaking; where the
		// screen is a blank one, the test starts it as the view does.
		internal static T ConnectedMatch<T>(GameMode mode = GameMode.KOTH, System.Action waiting = null) where T : NetworkMatch
		{
			T match = StartedMatch<T>(mode, waiting);
			Assert.True(RunUntil(() => match.isConnected), Log);
			return match;
		}

		// The online match of the mode, the running one or a new one that the play button starts
		// (the job given runs in the new one's wait).
		internal static T StartedMatch<T>(GameMode mode = GameMode.KOTH, System.Action waiting = null) where T : NetworkMatch
		{
			AppJobs.BootMenu(Replies);
			if (Match.instance != null && !(Match.instance is T))
				Finish();
			if (Match.instance == null)
			{
				// Back in the menu after a match, once its context has begun again.
				Assert.True(RunUntil(() => MenuContext.MatchmakingController != _matchmaking), Log);
				_matchmaking = MenuContext.MatchmakingController;
				RoomCreatedOnJoin(mode);
				_matchmaking.GameType = GameType.Regular;
				Tests.Screens.ScreenJobTests.PressPlay();
				waiting?.Invoke();
				if (!RunUntil(() => _matchmaking.State != MatchmakerState.Idle, 60))
					_matchmaking.StartMatchmaking();
			}
			Assert.True(RunUntil(() => Match.instance is T), Log);
			return (T)Match.instance;
		}

		// The hints the matchmaking screen's view shows in the wait: the objects it made from a prefab, shown.
		internal static string[] ShownHints()
		{
			var view = Object.FindObjectOfType<BaseMatchmakingUI>();
			return view == null ? new string[0] : view.transform.Cast<Transform>().Where(c => c.gameObject.activeInHierarchy && c.name.EndsWith("(Clone)")).Select(c => c.name).ToArray();
		}

		private static KOHMatch ConnectedMatch()
		{
			return ConnectedMatch<KOHMatch>();
		}

		// The game server's finish: the player's team lost on scores; the app goes back to the menu.
		internal static void Finish()
		{
			MatchView.RPC("BattleFinishedV2", PhotonTargets.All, (byte)KOHGame.FinishReason.Scores, (byte)BattleMechs.Client.Game.FinishResult.Lose, 2);
			Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && Match.instance == null), Log);
		}

		// The match's own view, where the game server's RPCs arrive.
		internal static PhotonView MatchView
		{
			get { return PhotonView.Find(PhotonNetwork.MAX_VIEW_IDS - 1); }
		}

		// The player's mech in the started match: the spawn panel's presenter spawns the only mech
		// once the match has the garage, and the game server grants the spawn point it asks for.
		private static Mech SpawnedPlayer()
		{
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

		// The game server grants the spawn the match asks for (its team's base); the player's mech
		// there is active, holds the fire-all button on an enemy ahead until it is hit, and the
		// server's finish ends the match.
		[AppJob]
		public void ThePlayerSpawnsAtTheServersGrantAndItsMechDamagesAnEnemyUntilTheServersFinish()
		{
			KOHMatch match = ConnectedMatch();
			Mech player = SpawnedPlayer();
			Assert.Equal(Vector3.zero, player.transform.position);
			Assert.Equal(Game.Actor.ActorState.Active, player.actorState);
			Assert.True(RunUntil(() => match.matchState == MatchState.InProgress), Log);

			// Another player's mech 20 m ahead, set up in the enemy team as the match sets up the
			// mechs the server instantiates: its view is that player's, it joins the team, starts.
			var enemy = Object.Instantiate(Resources.Load<GameObject>("Mechs/" + GameHost.MechType), new Vector3(0, 0, 20), Quaternion.identity).GetComponent<Mech>();
			enemy.GetComponent<PhotonView>().viewID = 2 * PhotonNetwork.MAX_VIEW_IDS + 1;
			Game.Team.TeamManager.GetTeamWithIndex(1 - match.team.index).Add(enemy);
			enemy.Start();
			var gun = Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(player)[0].equipment.components[0];
			// A remote mech's hit points follow its owner's updates; the hits the player's gun
			// makes on it are what the client reports.
			float hits = 0;
			Game.Common.Iface.FindIface<Game.Damage.IDamageController>(enemy).WillHPChangeEvent += (damage, info) => hits += info.causer == (object)gun ? info.damage : 0;
			((Game.Camera.ThirdPersonCameraController)Game.Camera.CameraController.instance).yaw = 0;
			GameObject fire = Object.FindObjectOfType<WeaponLookPad>().transform.Find("_fireAllBtn").gameObject;

			var press = UnityEngine.EventSystems.EventSystem.PointerDown(fire);

			Assert.True(RunUntil(() => hits > 0), Log);
			UnityEngine.EventSystems.EventSystem.PointerUp(press, fire);
			Finish();
			Assert.Equal(MatchState.Defeat, match.matchState);
		}

		// A room of each other mode loads its mode's match, which spawns the player at the server's
		// grant (the team's base; in a free-for-all the first of the points the match lists, all
		// equally far from the enemies where there are none), and keeps its logger after the finish.
		[AppJob]
		public void AnOnlineMatchOfEachModeLoadsItsMatchAndSpawnsThePlayer()
		{
			Spawns<TDMMatch>(GameMode.TDM, MatchType.TDM);
			Spawns<KingOfTheHillMatch>(GameMode.KingOfTheHill, MatchType.KingOfTheHill);
			Spawns<FreeForAllMatch>(GameMode.FFA, MatchType.FreeForAll);
		}

		private static void Spawns<T>(GameMode mode, MatchType type) where T : NetworkMatch
		{
			T match = ConnectedMatch<T>(mode);
			// Where the mode spawns no mech by itself, the player picks the garage's mech in the
			// spawn panel, whose presenter hands the slot to the spawn service.
			if (!match.NeedLaunchAutospawn)
				MatchContext.SpawnService.SlotSelected(0);
			Mech mech = SpawnedPlayer();
			Assert.Contains(mech, match.team.Members);
			Assert.Equal(Vector3.zero, mech.transform.position);
			Assert.Equal(Game.Actor.ActorState.Active, mech.actorState);
			Finish();
			Assert.Equal(type, ApplicationContext.MatchStorage.LastMatchInfo.MatchType);
		}

		// The server's custom params say a new player's wait shows the preloader tutorial: the wait the
		// play button starts shows its touch hint.
		[AppJob]
		public void ANewPlayersWaitForAMatchShowsTheTouchHintWhereTheServerSaysSo()
		{
			if (Match.instance != null)
				Finish();
			ConnectedMatch<KOHMatch>(waiting: () => Assert.True(RunUntil(() => ShownHints().SequenceEqual(new[] { "TutorialHintMobile(Clone)" })), Log));
		}

		// Another player's mech equips its shield generator: the copy here rebuilds it in that slot
		// with the shield parameters the owner's item carries.
		[AppJob]
		public void AnotherPlayersEquipmentIsRebuiltWithTheParametersItsOwnerSent()
		{
			KOHMatch match = ConnectedMatch();
			SpawnedPlayer();
			var enemy = Object.Instantiate(Resources.Load<GameObject>("Mechs/" + GameHost.MechType), new Vector3(0, 0, 20), Quaternion.identity).GetComponent<Mech>();
			enemy.GetComponent<PhotonView>().viewID = 2 * PhotonNetwork.MAX_VIEW_IDS + 2;
			Game.Team.TeamManager.GetTeamWithIndex(1 - match.team.index).Add(enemy);
			enemy.Start();
			var shield = new System.Collections.Generic.Dictionary<byte, object> { { Game.Weapon.CustomParametersKeys.ShieldHP, 50f }, { Game.Weapon.CustomParametersKeys.IsEnergyShield, true } };

			enemy.GetComponent<PhotonView>().RPC("RemoteEquip", PhotonTargets.All, "shield", 1, new System.Collections.Generic.Dictionary<byte, object> { { 0, shield } });

			var equipment = Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(enemy)[1].equipment;
			Assert.IsType<Game.Weapon.EnergyShieldSource>(equipment.components[0]);
			Assert.Same(shield, equipment.customProperties?[0]);
			Finish();
		}

		// A shocktrain's trace that another client sent names the player's mech, which has a part
		// with no damage of its own: the trace is read back all the same.
		[AppJob]
		public void AShocktrainTraceNamingTheMechIsReadBackPastAPartWithoutDamage()
		{
			ConnectedMatch();
			Mech mech = SpawnedPlayer();
			var hitable = mech.GetComponent<Game.Damage.Hitable>();
			var cover = new GameObject("cover");
			cover.transform.SetParent(mech.transform, false);
			cover.AddComponent<Game.Damage.Hitable>().owner = mech;
			var sent = Game.Weapon.Shocktrain.BounceWeaponTraceSerializer.Serialize(new System.Collections.Generic.Queue<Game.Damage.IHitable>(new[] { hitable }));

			var trace = Game.Weapon.Shocktrain.BounceWeaponTraceSerializer.Deserialize(sent);

			Assert.Contains(hitable, trace);
			Object.Destroy(cover);
		}

		// The game server's address given to a join cannot be connected at once: the join tries it
		// again a few times, then says it failed.
		[AppJob]
		public void AJoinWhoseServerCannotBeReachedAtOnceFailsAfterItsRetries()
		{
			AppJobs.BootMenu(Replies);
			if (Match.instance != null)
				Finish();
			NetworkManager.Result? result = null;

			NetworkManager.instance.JoinRoomOnGameServer("", RoomId, -1, (finished, response) => result = finished);

			Assert.True(RunUntil(() => result != null, 600), Log);
			Assert.Equal(NetworkManager.Result.Fail, result);
		}

		[AppJob]
		public void TheServersHpUpdateIsExecutedOnThePlayersMechView()
		{
			ConnectedMatch();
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
			Mech mech = SpawnedPlayer();
			Room room = PhotonNetwork.room;

			// As the connection check does after six missed pings.
			PhotonNetwork.Disconnect();

			Assert.True(RunUntil(() => !match.isConnected), Log);
			Assert.True(RunUntil(() => match.isConnected), Log);
			Assert.Equal(RoomId, PhotonNetwork.room.name);
			Assert.NotSame(room, PhotonNetwork.room);
			Assert.Same(match, Match.instance);
			Assert.Same(mech, Game.Actor.PlayerActor.instance);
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
