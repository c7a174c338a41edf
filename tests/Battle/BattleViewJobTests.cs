using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Api.V1.Matchmaking2;
using Game.Abilities;
using Game.Actor;
using Game.Core;
using Game.Match;
using GameUI;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Battle
{
	// The battle's own views and controls, run as the program joins them: the play button starts a
	// bot match (MatchJobTests) with the ability jobs' garage (the walker, then a mech of each
	// ability type, and the battle tutorial still to do), where the server offers a player of its
	// first levels to leave once no mech is left, or an online match (OnlineMatchJobTests) whose
	// game server gives the player two mechs; the player clicks the views' buttons as they show.
	[Collection("Engine")]
	public class BattleViewJobTests
	{
		private static void Replies()
		{
			OnlineMatchJobTests.Replies();
			// The game server's answer to the room's join with a second mech, so the player picks
			// one on the spawn panel.
			BattleMechs.Client.Game.PlayerGameInfo info;
			using (var stream = System.IO.File.OpenRead(System.IO.Path.Combine(AppJobs.Replies, "room", "join.bin")))
				info = ProtoBuf.Serializer.Deserialize<BattleMechs.Client.Game.PlayerGameInfo>(stream);
			var mechs = info.MechsPresets[0].Mechs;
			mechs.Add(new BattleMechs.Client.Message.PresetMech { Id = "mech-2", ItemId = GameHost.MechType, Level = 1, Rank = 1, PresetIndex = 0, SlotNumber = 1, IsAlive = true, Equip = mechs[0].Equip });
			ReplyHangar("room/join", info);
			AbilityJobTests.GarageReplies();
			// Past the shipped ten bot matches, and a leave offer up to level 3.
			AbilityJobTests.Garage(garage => garage.Replace("<maxGamesWithBots>10<", "<maxGamesWithBots>30<")
				.Replace("<float>0.1</float>", "<float>0.1</float><float>0.1</float><float>0.1</float>")
				.Replace("<toValue>0</toValue>", "<toValue>3</toValue>"));
		}

		// The player's mech in a running match with the seconds given still to run: the live one, else
		// the first the spawn panel still offers.
		private static Mech Spawned(float seconds)
		{
			AppJobs.BootMenu(Replies);
			KOHBotMatch match = MatchJobTests.StartedBotMatch(seconds);
			Assert.True(RunUntil(() => match.matchState == MatchState.InProgress), Log);
			if (PlayerActor.instance == null)
				MatchContext.SpawnService.SlotSelected(Enumerable.Range(0, GameHost.AbilityMechs.Length + 1).First(SpawnPanelUtilities.IsSlotAvailableForSelection));
			Assert.True(RunUntil(() => PlayerActor.instance is Mech), Log);
			return (Mech)PlayerActor.instance;
		}

		// A new match the play button starts, once the player has left the running one.
		private static KOHBotMatch NewMatch()
		{
			AppJobs.BootMenu(Replies);
			if (Match.instance != null)
				Match.instance.LeaveMatch(GameHost.MenuScene, -1, LeaveMatchReason.leave_gameplayui);
			Assert.True(RunUntil(() => Match.instance == null && MenuContext.MatchmakingController != null, 600), Log);
			KOHBotMatch match = MatchJobTests.StartedBotMatch();
			Assert.True(RunUntil(() => match.matchState == MatchState.InProgress), Log);
			return match;
		}

		// The battle UI's view of the class, shown or not.
		private static T View<T>() where T : Component
		{
			return UnityEngine.Object.FindObjectOfType<GameplayUI>().GetComponentInChildren<T>(true);
		}

		// A click on the button of the view (its child of that name, or the view's own button).
		private static void Click(Component view, string button)
		{
			Assert.True(view.gameObject.activeInHierarchy, view.name);
			Assert.True(EventSystem.Click(view.transform.Find(button).gameObject), button);
		}

		private static void Kill(IActor actor)
		{
			Game.Common.Iface.FindIface<Game.Damage.IDamageController>(actor).AffectHp(new Game.Damage.DamageInfo(1000, null, 0));
		}

		[AppJob]
		public void TheMenuButtonOpensThePauseMenuWhoseSliderSetsTheSensitivityAndWhoseChangeMechSpawnsTheOtherMechOnConfirmation()
		{
			Spawned(6);
			var menu = View<BattleMenuView>();
			Click(UnityEngine.Object.FindObjectOfType<GameplayUI>(), "_menuButton");
			Assert.True(menu.gameObject.activeSelf);

			// As a drag on the slider moves it.
			menu.transform.Find("_sensivity").GetComponent<UnityEngine.UI.Slider>().value = 1.5f;
			Assert.Equal(1.5f, ApplicationContext.GameSettingsManager.DisplaySensitivitySettings.Value);
			Assert.Equal(1.5f, PlayerPrefs.GetFloat("DisplaySensivity"));
			Click(menu, "OnCloseButtonClick");
			Assert.False(menu.gameObject.activeSelf);

			Click(UnityEngine.Object.FindObjectOfType<GameplayUI>(), "_menuButton");
			Assert.True(RunUntil(() => menu.transform.Find("_changeMechButton").GetComponent<UnityEngine.UI.Button>().interactable), Log);
			Click(menu, "_changeMechButton");
			int other = Match.instance.SelectedSlot == 1 ? 0 : 1;
			var slot = ((ISpawnPanelForTest)View<SpawnPanel>()).SpawnElementsView[other];
			Assert.True(RunUntil(() => slot.IsRenderFinished), Log);
			Click(slot, "_mechSlot");
			var confirmation = View<BattleChangeMechConfirmView>();
			Click(confirmation, "OnOkButtonClick");
			Assert.True(RunUntil(() => PlayerActor.instance is Mech && ((Mech)PlayerActor.instance).inventoryId == Player.garage.GetMechBySlot(other, 0).id), Log);
			Assert.False(confirmation.gameObject.activeSelf);
		}

		// The pause menu's leave with a live mech asks first; its OK ends the battle back in the menu.
		[AppJob]
		public void ThePauseMenusLeaveAsksAndItsOkEndsTheBattleBackInTheMenu()
		{
			Spawned(2);
			Click(UnityEngine.Object.FindObjectOfType<GameplayUI>(), "_menuButton");
			Click(View<BattleMenuView>(), "OnLeaveButtonClick");

			Click(View<BattleLeaveConfirmView>(), "OnOkButtonClick");

			Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && Match.instance == null, 600), Log);
		}

		// Each of the player's mechs is spawned and destroyed in turn; after the last, a player of the
		// server's first levels is offered to leave.
		private static BattleExitNoobConfirmView LastMechDestroyed()
		{
			NewMatch();
			for (int slot = 0; slot <= GameHost.AbilityMechs.Length; slot++)
			{
				if (PlayerActor.instance != null)
					Kill(PlayerActor.instance);
				if (!SpawnPanelUtilities.IsSlotAvailableForSelection(slot))
					continue;
				MatchContext.SpawnService.SlotSelected(slot);
				Assert.True(RunUntil(() => PlayerActor.instance != null), Log);
			}
			Kill(PlayerActor.instance);
			var offer = View<BattleExitNoobConfirmView>();
			Assert.True(RunUntil(() => offer.gameObject.activeSelf), Log);
			return offer;
		}

		// Declining to leave, the player watches the living teammates, steps between them and leaves.
		[AppJob]
		public void AfterTheLastMechTheSpectatorViewFollowsTheTeammatesUntilItsLeave()
		{
			Click(LastMechDestroyed(), "OnCancelButtonClick");
			var spectator = View<SpectatorView>();
			Assert.True(spectator.gameObject.activeSelf);
			var camera = (Game.Camera.ThirdPersonCameraController)Game.Camera.CameraController.instance;
			var wingman = (Mech)Match.instance.team.Members.First(member => member is Mech && ((Mech)member).actorState == ActorState.Active);

			Click(spectator, "OnRightButtonClick");
			Assert.Same(wingman.root, camera.bindTransform);
			// From the camera's own place, the other way round comes to the one living teammate too.
			camera.bindTransform = null;
			Click(spectator, "OnLeftButtonClick");
			Assert.Same(wingman.root, camera.bindTransform);
			// Back asks whether to leave; declining goes back to watching.
			Input.PressKey(KeyCode.Escape);
			EngineLoop.Step();
			Click(View<BattleExitConfirmView>(), "OnCancelButtonClick");
			Assert.True(spectator.gameObject.activeSelf);

			Click(spectator, "OnLeaveButtonClick");
			Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && Match.instance == null, 600), Log);
		}

		[AppJob]
		public void AfterTheLastMechTheOfferToLeaveEndsTheBattleBackInTheMenu()
		{
			Click(LastMechDestroyed(), "OnOkButtonClick");

			Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && Match.instance == null, 600), Log);
		}

		// A drag on the look pad turns the camera, at the sensitivity the settings keep.
		[AppJob]
		public void DraggingTheLookPadTurnsTheCamera()
		{
			Spawned(2);
			var camera = (Game.Camera.ThirdPersonCameraController)Game.Camera.CameraController.instance;
			float yaw = camera.yaw;

			EventSystem.Drag(UnityEngine.Object.FindObjectOfType<WeaponLookPad>().gameObject, Vector2.zero, new Vector2(40, 0), 4);
			EngineLoop.Step();

			Assert.True(Mathf.DeltaAngle(yaw, camera.yaw) > 1, camera.yaw.ToString());
		}

		// The HUD's move stick moves its knob as far as it is pushed.
		[AppJob]
		public void TheMoveSticksKnobFollowsTheStick()
		{
			Spawned(2);
			EngineLoop.Step();
			var stick = UnityEngine.Object.FindObjectOfType<Game.UI.MoveJoystick>().gameObject;

			var press = EventSystem.PointerDown(stick, (Vector2)stick.transform.position + new Vector2(GameHost.StickRadius / 2, 0));
			EngineLoop.Step();

			Assert.Equal(GameHost.StickRadius / 2, stick.transform.Find("Knob").localPosition.x, 3);
			EventSystem.PointerUp(press, stick);
			Assert.Equal(0, stick.transform.Find("Knob").localPosition.x, 3);
		}

		// The dash pushes the mech along its move direction while it lasts, its animation's motion off.
		[AppJob]
		public void TheDashPushesTheMechAlongItsMoveDirectionFromItsControl()
		{
			var dash = AbilityJobTests.Spawned<DashAbility>("dash", 3);
			var body = dash.GetComponent<Rigidbody>();
			var motion = Game.Common.Iface.FindIface<IMotion>(dash.actor);
			var animation = Game.Common.Iface.FindIface<Game.AnimActor.AnimationController>(dash.actor);
			List<bool> states = AbilityJobTests.States(dash);
			Input.HoldAxis("Vertical", 1);
			try
			{
				EngineLoop.Step();
				AbilityJobTests.Press();
				Assert.True(RunUntil(() => Vector3.Dot(body.velocity, motion.moveDirection) > 1, 10), body.velocity.ToString());
				Assert.False(animation.applyRootMotion);
				Assert.True(RunUntil(() => states.Count == 2), Log);
				Assert.True(animation.applyRootMotion);
			}
			finally
			{
				Input.HoldAxis("Vertical", 0);
			}
		}

		// The glide lifts the mech off the ground.
		[AppJob]
		public void TheGlideLiftsTheMechFromItsControl()
		{
			var glide = AbilityJobTests.Spawned<GlideAbility>("glide", 3);
			List<bool> states = AbilityJobTests.States(glide);

			AbilityJobTests.Press();

			Assert.Equal(new[] { true }, states);
			Assert.True(glide.GetComponent<Rigidbody>().velocity.y > 1, glide.GetComponent<Rigidbody>().velocity.ToString());
		}

		// Each use of the shield is followed by its whole cooldown, in which a press is refused.
		[AppJob]
		public void TheShieldCoolsDownAfterEveryUse()
		{
			var shield = AbilityJobTests.Spawned<NetworkAbilityCustomizable>("shield", 8);
			for (int use = 0; use < 2; use++)
			{
				Assert.True(RunUntil(() => shield.CurrentState.Id == "Ready"), Log);
				AbilityJobTests.Press();
				Assert.Equal("Shield", shield.CurrentState.Id);
				Assert.True(RunUntil(() => shield.CurrentState.Id == "Cooldown"), Log);
				float start = Time.time;
				EventSystem.Click(AbilityJobTests.Control());
				Assert.Equal("Cooldown", shield.CurrentState.Id);
				Assert.True(RunUntil(() => shield.CurrentState.Id != "Cooldown"), Log);
				Assert.True(Time.time - start > 1.5f, (Time.time - start).ToString());
			}
		}

		// A new player's match with the player's mech spawned, its tutorial moved on from the moving
		// step to the turning one.
		private TutorialController TutorialAtItsTurningStep(out UnityEngine.UI.Text hint)
		{
			NewMatch();
			MatchContext.SpawnService.SlotSelected(0);
			Assert.True(RunUntil(() => PlayerActor.instance is Mech), Log);
			var tutorial = UnityEngine.Object.FindObjectOfType<TutorialController>();
			var text = tutorial.transform.Find("_hint").GetComponent<UnityEngine.UI.Text>();
			Assert.True(RunUntil(() => text.text == "COMBAT/TUTOR_MOVE"), Log);
			((Mech)PlayerActor.instance).transform.position += new Vector3(0, 0, 6);
			Assert.True(RunUntil(() => text.text == "COMBAT/TUTOR_ROTATE"), Log);
			hint = text;
			return tutorial;
		}

		// A new player's match teaches moving, turning and shooting, showing each step's hint, and
		// its board goes once the player has done the last.
		[AppJob]
		public void TheTutorialShowsEachStepsHintAndHidesAfterTheLast()
		{
			UnityEngine.UI.Text hint;
			var tutorial = TutorialAtItsTurningStep(out hint);
			((Game.Camera.ThirdPersonCameraController)Game.Camera.CameraController.instance).yaw += 90;
			Assert.True(RunUntil(() => hint.text == "COMBAT/TUTOR_SHOOT"), Log);
			GameObject fire = UnityEngine.Object.FindObjectOfType<WeaponLookPad>().transform.Find("_fireAllBtn").gameObject;
			var press = EventSystem.PointerDown(fire);
			Assert.True(RunUntil(() => tutorial == null), Log);
			EventSystem.PointerUp(press, fire);
		}

		// A new player's mech destroyed at the tutorial's turning step ends the tutorial, whose board
		// goes; the camera turned afterwards reaches no step of it.
		[AppJob]
		public void AMechDestroyedAtTheTutorialsTurningStepEndsItAndTheCamerasTurnReachesNoStep()
		{
			UnityEngine.UI.Text hint;
			var tutorial = TutorialAtItsTurningStep(out hint);
			// The step's first frames pass.
			for (int frame = 0; frame < 5; frame++)
				EngineLoop.Step();
			int from = AppJobs.Host.Log.Count;

			Kill(PlayerActor.instance);
			Assert.True(RunUntil(() => tutorial == null), Log);
			((Game.Camera.ThirdPersonCameraController)Game.Camera.CameraController.instance).yaw += 90;
			EngineLoop.Step();

			Assert.DoesNotContain(AppJobs.Host.Log.Skip(from), line => line.StartsWith("Exception"));
		}

		// What the shadow renderer does with the cameras the mails give it: whether a picture's
		// camera was hooked to it.
		private sealed class PictureCameras : Game.Mail.IMailSubscriber<Game.LOD.ShadowsParamsUpdated>
		{
			public readonly List<bool> Hooked = new List<bool>();

			public void MailReceived(Game.LOD.ShadowsParamsUpdated mail)
			{
				if (mail.cam != null && mail.cam.GetComponentInParent<CaptureEnvironment>() != null)
					Hooked.Add(mail.cam.GetComponent<ShadowCamera>() != null && mail.cam.GetComponent<ShadowCamera>().PreRender != null);
			}
		}

		// The spawn panel of a new match draws each slot's mech through a camera the shadow renderer takes.
		[AppJob]
		public void TheSpawnPanelsMechPicturesAreDrawnThroughTheShadowRenderer()
		{
			var cameras = new PictureCameras();
			Game.Mail.MailMessenger.Subscribe(cameras);
			try
			{
				NewMatch();
				var slot = ((ISpawnPanelForTest)View<SpawnPanel>()).SpawnElementsView[1];
				Assert.True(RunUntil(() => slot.IsRenderFinished), Log);
			}
			finally
			{
				Game.Mail.MailMessenger.Unsubscribe(cameras);
			}
			Assert.NotEmpty(cameras.Hooked);
			Assert.DoesNotContain(false, cameras.Hooked);
		}

		// The job starting an online match from the play button once the player has left the running
		// one, with bot matches turned off meanwhile (as a player who never took them).
		private static void Online(Action job)
		{
			NewMatch().LeaveMatch(GameHost.MenuScene, -1, LeaveMatchReason.leave_gameplayui);
			Assert.True(RunUntil(() => Match.instance == null && MenuContext.MatchmakingController != null, 600), Log);
			PlayerPrefs.SetInt("EnableBots", 0);
			try
			{
				job();
			}
			finally
			{
				System.IO.File.Delete(System.IO.Path.Combine(AppJobs.Replies, "matchmaking", "join.event." + (int)BattleMechs.Client.Api.V1.NotificationType.GameRoomCreated + ".bin"));
				PlayerPrefs.SetInt("EnableBots", 1);
			}
		}

		// An online match of the mode the play button starts; the game server's finish ends it after the job.
		private static void InAnOnlineMatch(Action<KOHMatch> job, GameMode mode = GameMode.KOTH)
		{
			Online(() =>
			{
				try
				{
					job(OnlineMatchJobTests.ConnectedMatch<KOHMatch>(mode));
				}
				finally
				{
					OnlineMatchJobTests.Finish();
				}
			});
		}

		// The pause menu's change of mech, held back by the spawn's cooldown, becomes available when
		// the cooldown ends, also after the leave it asked about was declined.
		[AppJob]
		public void ThePauseMenusChangeMechBecomesAvailableAfterTheCooldownPastADeclinedLeave()
		{
			Online(() =>
			{
				string join = System.IO.Path.Combine(AppJobs.Replies, "room", "join.bin");
				byte[] kept = System.IO.File.ReadAllBytes(join);
				BattleMechs.Client.Game.PlayerGameInfo info;
				using (var stream = new System.IO.MemoryStream(kept))
					info = ProtoBuf.Serializer.Deserialize<BattleMechs.Client.Game.PlayerGameInfo>(stream);
				// The game server's cooldown of two seconds after a spawn.
				info.SpawnCooldownConfig = new BattleMechs.Client.Game.SpawnCooldownConfig { CooldownBySpawnNumber = new[] { TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(2) } };
				ReplyHangar("room/join", info);
				try
				{
					var match = OnlineMatchJobTests.ConnectedMatch<KOHMatch>(GameMode.KOTH);
					var slot = ((ISpawnPanelForTest)View<SpawnPanel>()).SpawnElementsView[0];
					Assert.True(RunUntil(() => match.matchState == MatchState.InProgress && View<SpawnPanel>().gameObject.activeSelf && slot.IsRenderFinished), Log);
					Click(slot, "_mechSlot");
					Assert.True(RunUntil(() => PlayerActor.instance != null), Log);
					var menu = View<BattleMenuView>();
					var change = menu.transform.Find("_changeMechButton").GetComponent<UnityEngine.UI.Button>();
					var ui = UnityEngine.Object.FindObjectOfType<GameplayUI>();
					Assert.True(RunUntil(() => ui.transform.Find("_menuButton").gameObject.activeInHierarchy), Log);
					Click(ui, "_menuButton");
					Assert.True(RunUntil(() => !change.interactable), Log);

					Click(menu, "OnLeaveButtonClick");
					Click(View<BattleLeaveConfirmView>(), "OnCancelButtonClick");

					Assert.True(RunUntil(() => change.interactable, 1000), Log);
					Click(menu, "OnCloseButtonClick");
				}
				finally
				{
					OnlineMatchJobTests.Finish();
					System.IO.File.WriteAllBytes(join, kept);
				}
			});
		}

		// The game server refuses the room's join as busy (its return code 30001): the aborted match
		// shows the busy view, whose OK leaves it back to the menu.
		[AppJob]
		public void AMatchTheServerAbortsAsBusyShowsTheBusyViewWhoseOkLeavesToTheMenu()
		{
			Online(() =>
			{
				string join = System.IO.Path.Combine(AppJobs.Replies, "room", "join.bin");
				System.IO.File.Move(join, join + ".kept");
				ReplyHangar("room/join", "", 30001);
				BusyMessageView busy = null;
				try
				{
					KOHMatch match = OnlineMatchJobTests.StartedMatch<KOHMatch>();
					Assert.True(RunUntil(() => (busy = UnityEngine.Object.FindObjectOfType<BusyMessageView>()) != null), Log);
					Assert.Equal(MatchState.Abort, match.matchState);
				}
				finally
				{
					System.IO.File.Delete(System.IO.Path.Combine(AppJobs.Replies, "room", "join.30001.bin"));
					System.IO.File.Move(join + ".kept", join);
				}

				Click(busy, "OnOkButtonClick");

				Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && Match.instance == null, 600), Log);
			});
		}

		// The device loses its network and the match its room: the connection view counts the
		// seconds until the network is back and the match is in its room again.
		[AppJob]
		public void ADroppedConnectionShowsTheConnectionViewWithItsTimerUntilTheRejoin()
		{
			InAnOnlineMatch(match =>
			{
				var view = View<BattleConnectionView>();
				var timer = view.transform.Find("_timer").GetComponent<UnityEngine.UI.Text>();
				// Its leave button goes once the view has seen the match connected.
				Assert.True(RunUntil(() => !view.transform.Find("_button").gameObject.activeSelf), Log);
				Application.internetReachability = NetworkReachability.NotReachable;
				try
				{
					PhotonNetwork.Disconnect();
					Assert.True(RunUntil(() => view.gameObject.activeSelf), Log);
					Assert.True(RunUntil(() => timer.text == UIUtils.GetFullStringForSeconds(2)), timer.text);
				}
				finally
				{
					Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				}
				Assert.True(RunUntil(() => !view.gameObject.activeSelf), Log);
				Assert.True(match.isConnected);
				Assert.Equal(OnlineMatchJobTests.RoomId, PhotonNetwork.room.name);
			});
		}

		// A match of the beacons shows the spawn map first: a click on the player's base chooses it
		// and shows the spawn panel, whose point button goes back to the map; there a click on the
		// zone the player's team holds chooses it, and the slot's click spawns the mech at the zone.
		// The pause menu's change of mech shows the map again, whose cancel closes it.
		[AppJob]
		public void TheSpawnMapsPointsChooseWhereTheMechSpawnsAndItsCancelClosesIt()
		{
			InAnOnlineMatch(match =>
			{
				var map = View<MapPanelView>();
				var panel = View<SpawnPanel>();
				var beacons = map.GetComponentInChildren<Game.UI.Battle.Map.MapBeacons>(true);
				// Once the match has started, with the map shown and the spawn panel's mech drawn behind it.
				var slot = ((ISpawnPanelForTest)panel).SpawnElementsView[0];
				Assert.True(RunUntil(() => match.matchState == MatchState.InProgress && map.gameObject.activeSelf && beacons.gameObject.activeInHierarchy
					&& slot.IsRenderFinished), Log);
				Click(beacons, "_friendBase");
				Assert.True(panel.gameObject.activeSelf);
				Click(panel, "_selectPointButton");
				Assert.False(panel.gameObject.activeSelf);

				// The game server's state: the zone captured by the player's team.
				OnlineMatchJobTests.MatchView.RPC("SyncStateRPC", PhotonTargets.All, 0x3FL, 0L);
				var zone = beacons.GetComponentInChildren<SpawnPointHUD>();
				Assert.True(RunUntil(() => map.gameObject.activeSelf && zone.transform.Find("_spawnUIElement").gameObject.activeSelf), Log);
				Click(zone, "_spawnUIElement");
				Click(slot, "_mechSlot");
				Assert.True(RunUntil(() => PlayerActor.instance is Mech), Log);
				Assert.Equal(GameHost.ZonePosition, ((Mech)PlayerActor.instance).transform.position);

				Click(UnityEngine.Object.FindObjectOfType<GameplayUI>(), "_menuButton");
				var menu = View<BattleMenuView>();
				Assert.True(RunUntil(() => menu.transform.Find("_changeMechButton").GetComponent<UnityEngine.UI.Button>().interactable), Log);
				Click(menu, "_changeMechButton");
				Assert.True(map.gameObject.activeSelf);
				Click(map, "_closeGameObject");
				Assert.False(map.gameObject.activeSelf);
			}, GameMode.CaptureTheBeacon);
		}

		// Once the player's mech is destroyed, the spawn panel offers the buffs the game server says
		// the player has, and its button lists them.
		[AppJob]
		public void TheSpawnPanelsActiveBuffsButtonListsThePlayersBuffs()
		{
			InAnOnlineMatch(match =>
			{
				var buffs = new System.IO.MemoryStream();
				ProtoBuf.Serializer.Serialize(buffs, new BattleMechs.Client.Message.Buff.ClientPlayerBuffInfo { SessionId = PhotonNetwork.player.ID, BuffsList = new[]
				{
					new BattleMechs.Client.Message.Buff.ClientBuffInfo { Kind = "Experience", Personal = 10 },
					new BattleMechs.Client.Message.Buff.ClientBuffInfo { Kind = "Silver", Clan = -5 },
				} });
				PhotonView.Find(PhotonNetwork.MAX_VIEW_IDS - 1).RPC("BuffStateSync", PhotonTargets.All, new object[] { new[] { buffs.ToArray() } });
				MatchContext.SpawnService.SlotSelected(0);
				Assert.True(RunUntil(() => PlayerActor.instance != null), Log);
				Kill(PlayerActor.instance);
				var panel = View<SpawnPanel>();
				Assert.True(RunUntil(() => panel.transform.Find("_activeBuffsButton").gameObject.activeInHierarchy), Log);

				Click(panel, "_activeBuffsButton");

				var rows = View<ActiveBuffsView>().GetComponentsInChildren<ActiveBuffsListElement>();
				Assert.Equal(new[] { "10%", "0%" }, rows.Select(row => row.transform.Find("_personalPercent").GetComponent<UnityEngine.UI.Text>().text));
				Assert.Equal(new[] { false, true }, rows.Select(row => row.transform.Find("_clanPanel").gameObject.activeSelf));
			});
		}
	}

	[Collection("Engine")]
	public class BattleViewJobProcessTests
	{
		[Fact]
		public void TheBattleViewJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(BattleViewJobTests));
		}
	}
}
