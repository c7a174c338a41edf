using System;
using System.IO;
using System.Linq;
using Game.Core;
using Game.Match;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;
using static Tests.AppJobs;

namespace Tests.Battle
{
	// The battle jobs, run as the program joins them: the host boots the app to the menu, the
	// play button's matchmaking starts a bot match, the location scene with its zone, the battle
	// UI and the match, mech, bot and weapon prefabs are the host's, and the stand-in server
	// answers with the garage the test keeps.
	[Collection("Engine")]
	public class MatchJobTests
	{
		public const string Location = GameHost.BattleLocation;
		public const float BaseDistance = GameHost.BaseDistance;

		// The player's garage as the server gives it, with one of the host's mechs in the first
		// hangar slot, carrying two of the host's weapons.
		private static readonly string FirstMech = GarageMech(0, "mech-1", Slot(0, "gun") + Slot(1, "burst"));

		internal static void GarageReplies()
		{
			Garage(FirstMech);
			ResultReply(0);
		}

		// The match's result: its reward and experience, the scores of the player (in the team given,
		// the one the match put it in) and the bot, and the battle chests' honor after it (the honor
		// reward the match earned takes it from 20 to 45).
		private static void ResultReply(int playerTeam)
		{
			Reply("battle/territorycontrol/submit", new BattleMechs.Client.Message.Battle.BattleResultMessage
			{
				complete = true,
				scores = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Battle.ScoreLineMessage>
				{
					new BattleMechs.Client.Message.Battle.ScoreLineMessage { playerId = "standin-player-1", teamId = playerTeam.ToString(), kills = 1, money = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.IdWithLong>() },
					new BattleMechs.Client.Message.Battle.ScoreLineMessage { playerId = "bot-Gunner", teamId = (1 - playerTeam).ToString(), money = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.IdWithLong>() },
				},
				rewards = new System.Collections.Generic.List<BattleMechs.Client.Message.Battle.Reward>
				{
					new BattleMechs.Client.Message.Battle.Reward { rewardType = "TOTAL", softAmount = 120, expAmount = 30 },
				},
				BattleChestStatusMessage = new BattleMechs.Client.Message.Chest.BattleChestStatusMessage
				{
					CurrentHonor = 45,
					BattleChestInfoMessages = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Chest.BattleChestInfoMessage>
					{
						new BattleMechs.Client.Message.Chest.BattleChestInfoMessage { LeagueType = "BRONZE", RequiredHonor = 100, Status = "CLOSED" },
					},
					ChestRewards = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Chest.BattleChestRewardMessage>(),
					HonorRewards = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Chest.BattleHonorRewardInfo>
					{
						new BattleMechs.Client.Message.Chest.BattleHonorRewardInfo { Honor = 25, Acquired = true, RewardType = "SOFT" },
					},
				},
			});
		}

		// The player's garage as shipped, with bot matches after a short wait that start half a
		// second after they load, where an empty team loses after a minute, the battle chests on,
		// the host's hangar slots and the mechs given.
		private static void Garage(string mechs)
		{
			string garage = File.ReadAllText(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml"));
			garage = garage
				.Replace("<botWaitTimings />", "<botWaitTimings>" + string.Concat(System.Linq.Enumerable.Repeat("<float>0.1</float>", 10)) + "</botWaitTimings>")
				.Replace("<maxGamesWithBots>0<", "<maxGamesWithBots>10<")
				.Replace("<BotTeamDestructionTimeout>0<", "<BotTeamDestructionTimeout>60<")
				.Replace("<botStartDelay>0<", "<botStartDelay>0.5<")
				.Replace("<BattleChestsEnabled>false<", "<BattleChestsEnabled>true<")
				.Replace("<hangarSlotsCount>1<", "<hangarSlotsCount>" + GameHost.HangarSlots + "<")
				.Replace("<mechs />", "<mechs>" + mechs + "</mechs>");
			File.WriteAllText(Path.Combine(AppJobs.Replies, "garagewithtypes2.xml"), garage);
			File.WriteAllText(Path.Combine(AppJobs.Replies, "garage2.xml"), garage);
		}

		// A mech of the host's (of the type given, else the walker) in a hangar slot of the garage,
		// carrying the weapons of the slots.
		internal static string GarageMech(int hangarSlot, string id, string slots, string type = GameHost.MechType)
		{
			return "<MechMessage><hangarSlot>" + hangarSlot + "</hangarSlot><id>" + id + "</id><itemId>" + type
				+ "</itemId><level>1</level><rank>1</rank><presetIndex>0</presetIndex><slots>" + slots + "</slots></MechMessage>";
		}

		// A weapon of the host's in a slot of the garage's mech.
		public static string Slot(int slot, string weapon)
		{
			return "<SlotsKeyValuePair><key>" + slot + "</key><value><id>" + weapon + "-1</id><typeId>" + weapon + "</typeId><level>1</level><rank>1</rank></value></SlotsKeyValuePair>";
		}

		// The running bot match with at least the seconds given still to run, or a new one that the
		// play button starts (a running match with less time left is waited out first). The play
		// button shows the matchmaking screen, whose view starts the matchmaking; where the screen
		// is a blank one (nothing leaves the menu), the test starts it as the view does.
		internal static KOHBotMatch StartedBotMatch(float seconds = 0)
		{
			AppJobs.BootMenu(GarageReplies);
			var running = Match.instance as Match;
			if (running != null && (running.matchState > MatchState.InProgress
				|| running.matchState == MatchState.InProgress && running.matchStartTime + running.maxMatchDuration - Time.realtimeSinceStartup < seconds))
				Assert.True(RunUntil(() => Match.instance == null && MenuContext.MatchmakingController != null, 600), Log);
			if (Match.instance == null)
			{
				Tests.Screens.ScreenJobTests.PressPlay();
				if (!RunUntil(() => SceneManager.GetActiveScene().name != GameHost.MenuScene, 60))
					MenuContext.MatchmakingController.StartMatchmaking();
			}
			Assert.True(RunUntil(() => Match.instance is KOHBotMatch), Log);
			return (KOHBotMatch)Match.instance;
		}

		// The player's mech of this match, which the spawn panel's presenter spawns once the match
		// has the garage.
		internal static Mech SpawnedPlayer()
		{
			Assert.True(RunUntil(() => Game.Actor.PlayerActor.instance is Mech), Log);
			return (Mech)Game.Actor.PlayerActor.instance;
		}

		internal static Game.Damage.IDamageController Damage(Mech mech)
		{
			return Game.Common.Iface.FindIface<Game.Damage.IDamageController>(mech);
		}

		[AppJob]
		public void ThePlayButtonStartsABotMatchInItsLocationWithAMatchContextAndAZone()
		{
			KOHBotMatch match = StartedBotMatch();

			Assert.Equal(Location, SceneManager.GetActiveScene().name);
			Assert.NotNull(App.Instance.FindContext("MatchContext"));
			Assert.NotNull(MatchContext.SpawnService);
			Assert.Single(match.captureZones);
		}

		[AppJob]
		public void ThePlayersGarageMechSpawnsIntoThePlayersTeamWithItsWeapons()
		{
			KOHBotMatch match = StartedBotMatch();

			Mech mech = SpawnedPlayer();

			Assert.Equal("mech-1", mech.inventoryId);
			Assert.Equal(Player.name, mech.name);
			Assert.Contains(mech, match.team.Members);
			var slots = Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(mech);
			Assert.Equal("gun#1#1", slots[0].equipment.id);
			Assert.Equal("burst#1#1", slots[1].equipment.id);
			Assert.Same(mech, slots[1].equipment.actor);
		}

		// The spawn panel, once it shows with the slot drawn, picks the slot's mech as a click on
		// it does.
		internal static Mech PickedOnTheSpawnPanel(int slot)
		{
			Func<SpawnElementView> view = () => UnityEngine.Object.FindObjectOfType<SpawnPanel>() == null ? null
				: ((GameUI.ISpawnPanelForTest)UnityEngine.Object.FindObjectOfType<SpawnPanel>()).SpawnElementsView[slot];
			Assert.True(RunUntil(() => view() != null && view().IsRenderFinished, 600), Log);
			Assert.True(UnityEngine.EventSystems.EventSystem.Click(view().transform.Find("_mechSlot").gameObject));
			return SpawnedPlayer();
		}

		// The job in a new match with the server's garage of the mechs given (changed as given),
		// which the menu loads (once loaded holds) when the player leaves the running match; then the
		// player leaves, and the menu loads the first mech's garage again.
		private static void InAMatchWithTheGarage(string mechs, Func<string, string> change, Func<bool> loaded, Action job)
		{
			AppJobs.BootMenu(GarageReplies);
			Garage(mechs);
			AbilityJobTests.Garage(change);
			try
			{
				StartedBotMatch().LeaveMatch(GameHost.MenuScene, -1, LeaveMatchReason.leave_gameplayui);
				Assert.True(RunUntil(() => Match.instance == null && MenuContext.MatchmakingController != null && loaded(), 600), Log);
			}
			finally
			{
				Garage(FirstMech);
			}
			KOHBotMatch match = StartedBotMatch();
			job();
			match.LeaveMatch(GameHost.MenuScene, -1, LeaveMatchReason.leave_gameplayui);
			Assert.True(RunUntil(() => Match.instance == null && MenuContext.MatchmakingController != null && !loaded(), 600), Log);
		}

		// With a second mech in the garage's second slot, a new match shows the spawn panel, each
		// slot with its mech's picture, name and level; the player picks the second mech, and once
		// it is destroyed the panel shows again for the first.
		[AppJob]
		public void WithTwoMechsThePlayerPicksOnTheSpawnPanelAndAfterADeathTheOther()
		{
			InAMatchWithTheGarage(FirstMech + GarageMech(1, "mech-2", Slot(0, "rocket")), garage => garage, () => Player.Mechs.Count == 2, () =>
			{
				Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<SpawnPanel>() != null), Log);
				SpawnElementView[] slots = ((GameUI.ISpawnPanelForTest)UnityEngine.Object.FindObjectOfType<SpawnPanel>()).SpawnElementsView;
				Assert.True(RunUntil(() => slots.All(slot => slot.IsRenderFinished)), Log);
				foreach (SpawnElementView slot in slots)
				{
					Assert.Matches("^<color=#[0-9A-F]{6}>" + GameHost.MechType + "</color>$", slot.transform.Find("_mechSlot/_mechInfos/_name").GetComponent<UnityEngine.UI.Text>().text);
					Assert.Equal("1", slot.transform.Find("_mechSlot/_mechInfos/_level").GetComponent<UnityEngine.UI.Text>().text);
					var picture = slot.transform.Find("_mechSlot/_renderer").GetComponent<UnityEngine.UI.RawImage>();
					Assert.True(picture.enabled && picture.texture != null && picture.color == Color.white);
				}
				Mech mech = PickedOnTheSpawnPanel(1);

				Assert.Equal("mech-2", mech.inventoryId);
				Assert.Equal("rocket#1#1", Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(mech)[0].equipment.id);
				Damage(mech).AffectHp(new Game.Damage.DamageInfo(1000, null, 0));
				Assert.Equal("mech-1", PickedOnTheSpawnPanel(0).inventoryId);
			});
		}

		// With a garage of two presets, the walker in the first slot of each (the second carrying a
		// rocket launcher), a new match's spawn panel shows a button for each preset; the player
		// chooses the second, whose mech the panel's slot then offers, and picks it.
		[AppJob]
		public void ChoosingTheOtherPresetOnTheSpawnPanelOffersItsMechWhichThePlayerPicks()
		{
			InAMatchWithTheGarage(FirstMech + GarageMech(0, "mech-2", Slot(0, "rocket")).Replace("<presetIndex>0<", "<presetIndex>1<"),
				garage => garage.Replace("<HangarPresetsCount>0<", "<HangarPresetsCount>2<").Replace("<HangarPresetsMaxCount>0<", "<HangarPresetsMaxCount>2<"),
				() => Player.PresetsServerData.Count == 2, () =>
			{
				Func<GameUI.Presets.PresetChooseBattleButton[]> buttons = () => UnityEngine.Object.FindObjectsOfType<GameUI.Presets.PresetChooseBattleButton>();
				Assert.True(RunUntil(() => buttons().Length == 2), Log);

				Assert.True(UnityEngine.EventSystems.EventSystem.Click(buttons().Single(button => button.Index == 1).gameObject));

				Assert.Equal(1, MatchContext.MatchPresetsService.ActivePreset);
				Mech mech = PickedOnTheSpawnPanel(0);
				Assert.Equal("mech-2", mech.inventoryId);
				Assert.Equal("rocket#1#1", Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(mech)[0].equipment.id);
			});
		}

		// The player pushes the HUD's move stick halfway to the right and lets it go, then holds
		// the keyboard's forward axis and lets it go.
		[AppJob]
		public void TheMoveStickAndTheKeyboardSteerThePlayersMechWhereTheCameraLooks()
		{
			StartedBotMatch(3);
			var motion = Game.Common.Iface.FindIface<Game.Actor.IMotion>(SpawnedPlayer());
			// The stick shows with the player's mech.
			AppJobs.Host.Step();
			var stick = UnityEngine.Object.FindObjectOfType<Game.UI.MoveJoystick>().gameObject;
			Func<Vector3> ahead = () => Vector3.Scale(Game.Camera.CameraController.instance.cameraForward, new Vector3(1, 0, 1)).normalized;

			var press = UnityEngine.EventSystems.EventSystem.PointerDown(stick, (Vector2)stick.transform.position + new Vector2(GameHost.StickRadius / 2, 0));
			AppJobs.Host.Step();

			Assert.Equal(0.5f, motion.speedFactor, 3);
			Assert.True(Vector3.Distance(Quaternion.Euler(0, 90, 0) * ahead(), motion.moveDirection) < 0.01f, motion.moveDirection.ToString());
			UnityEngine.EventSystems.EventSystem.PointerUp(press, stick);
			Assert.Equal(0, motion.speedFactor);

			Input.HoldAxis("Vertical", 1);
			AppJobs.Host.Step();
			Assert.Equal(1, motion.speedFactor);
			Assert.True(Vector3.Distance(ahead(), motion.moveDirection) < 0.01f, motion.moveDirection.ToString());
			Input.HoldAxis("Vertical", 0);
			AppJobs.Host.Step();
			Assert.Equal(0, motion.speedFactor);
		}

		// The player turns the camera to the bot and holds the HUD's fire-all button; the look pad
		// aims the mech where the camera looks.
		[AppJob]
		public void ThePlayerHoldsTheFireButtonAndTheGunDamagesTheEnemyBot()
		{
			KOHBotMatch match = StartedBotMatch(5);
			Mech player = SpawnedPlayer();
			Game.Team.Team enemies = Game.Team.TeamManager.GetTeamWithIndex(1 - match.team.index);
			Assert.True(RunUntil(() => match.matchState == MatchState.InProgress && enemies.Members.Count == 1), Log);
			var bot = (Mech)enemies.Members[0];
			var gun = (Game.Weapon.ShootingWeapon)Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(player)[0].equipment.components[0];
			float hits = 0;
			Damage(bot).HPChangedEvent += (damage, info) => hits += info != null && info.causer == (object)gun ? 1 : 0;
			GameObject fire = UnityEngine.Object.FindObjectOfType<WeaponLookPad>().transform.Find("_fireAllBtn").gameObject;
			// As a drag on the look pad turns it.
			Vector3 toBot = bot.transform.position - player.transform.position;
			((Game.Camera.ThirdPersonCameraController)Game.Camera.CameraController.instance).yaw = Mathf.Atan2(toBot.x, toBot.z) * Mathf.Rad2Deg;

			var press = UnityEngine.EventSystems.EventSystem.PointerDown(fire);

			Assert.True(RunUntil(() => hits > 0), Log);
			var targets = Game.Common.Iface.FindIface<Game.Weapon.ITargetController>(player);
			Assert.True(RunUntil(() => targets.target == (object)bot), Log);
			UnityEngine.EventSystems.EventSystem.PointerUp(press, fire);
			Assert.True(RunUntil(() => gun.scheduledShotCount == 0), Log);
		}

		// The zone the player stands in is captured by the player's team: its ray and its area take
		// the allies' colour.
		[AppJob]
		public void ThePlayersTeamCapturesTheZoneThePlayerStandsIn()
		{
			KOHBotMatch match = StartedBotMatch(7);
			Mech player = SpawnedPlayer();
			ICaptureZoneController zone = match.kohGame.captureZoneControllers[0];

			player.transform.position = GameHost.ZonePosition;

			Assert.True(RunUntil(() => zone.State == ZoneState.Captured), Log);
			Assert.Equal(match.team.index, zone.GetTeamOwnerId());
			Assert.Equal(CaptureZone.State.CapturedByFriends, zone.captureZone.state);
			Assert.Equal(GameHost.FriendColor, zone.captureZone.neutralRay.GetComponent<MeshRenderer>().material.color);
			Assert.Equal(GameHost.FriendColor, zone.captureZone.neutralZone.GetComponent<Projector>().material.color);
		}

		// A new match's whole course from the play button on: it ends at its duration, its result
		// is submitted and the menu shows it.
		private static void ANewMatchEndsAtItsTimeAndTheMenuShowsItsSubmittedResult()
		{
			KOHBotMatch match = StartedBotMatch(float.MaxValue);
			SpawnedPlayer();
			ResultReply(match.team.index);
			MatchState finished = MatchState.NotStarted;
			match.MatchFinishedEvent += (state, previous) => finished = state;

			Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && Match.instance == null, 600), Log);

			Assert.Equal(MatchState.Draw, finished);
			Assert.Equal(KOHGame.FinishReason.Timeout, match.kohGame.finishReason);
			Assert.Null(App.Instance.FindContext("MatchContext"));
			var info = ApplicationContext.MatchStorage.LastMatchInfo;
			Assert.IsType<Game.Logger.BotKOHLogger>(info);
			Assert.True(RunUntil(() => info.battleResult != null && info.battleResult.rewards.Count == 1), Log);
			Assert.Equal(120, info.matchResult.rewards[0].softAmount);
			Assert.True(info.battleCompleted);
			// The menu shows the match's results first.
			Assert.True(RunUntil(() => MenuContext.CoreGameUI.UIRoot.ScreensManager.GetCurrentScreenType() == GameUI.ScreensManager.Screens.PostCombat), Log);
		}

		// At its end the match submits its result, and the post-combat screen's mediator runs the
		// scenario of the match just left (a bot match), whose widgets show the reward, honor and
		// experience.
		[AppJob]
		public void AtTheEndOfItsTimeTheMatchSubmitsItsResultAndThePostCombatScreenShowsIt()
		{
			ANewMatchEndsAtItsTimeAndTheMenuShowsItsSubmittedResult();
			Func<GameUI.ScreensManager> screens = () => MenuContext.CoreGameUI.UIRoot.ScreensManager;
			Assert.True(RunUntil(() => !screens().InTransition), Log);
			var view = screens().currentScreen.GetComponentInChildren<MVCS.View.PostCombat.PostCombatView>();
			var info = ApplicationContext.MatchStorage.LastMatchInfo;
			Assert.True(RunUntil(() => info.battleResult != null && !view.LoadingSymbolObject.activeSelf), Log);
			AppJobs.Host.Step();

			// The player skips the widgets' counting up, as the skip button does.
			Tests.Menu.PopupJobTests.Click(view, "SkipAnimationButton");
			AppJobs.Host.Step();

			var rewards = new Solvovel.App.Components.Links.LinkNode().SetRoot(view.BattleChestsWidget.transform);
			Assert.Equal("120", rewards.GetComponent<UnityEngine.UI.Text>("#matchRewardsInfoPanel#rewards#silverReward#value").text);
			Assert.Equal("+25", rewards.GetComponent<UnityEngine.UI.Text>("#matchRewardsInfoPanel#valPanel#honorVal").text);
			Assert.Equal("+30", rewards.GetComponent<UnityEngine.UI.Text>("#matchRewardsInfoPanel#valPanel#expVal").text);

			// Its header and its chests' background show the result's title in the result's colour (a
			// draw), and its team tab each player's name: the player's in its own colour, the bot's in
			// the enemies'.
			foreach (Transform header in new[] { view.HeaderWidget.transform.Find("_resultDataBlock"), view.BattleResultBackgroundWidget.transform.Find("#chestBackground/#glow") })
			{
				Assert.Equal(Game.Localization.Localization.GetText(GameHost.DrawTitle), header.Find("_title").GetComponent<UnityEngine.UI.Text>().text);
				Assert.Equal(GameHost.DrawColor, header.Find("_backgroundLeft").GetComponent<UnityEngine.UI.Image>().color);
			}
			Tests.Menu.PopupJobTests.Click(view.ModeTabController.tabButtons[(int)MVCS.View.PostCombat.PostCombatMode.Team], "");
			var names = new GameUI.BaseInfoPanel[] { view.FriendlyTeamInfoPanel, view.EnemyTeamInfoPanel }
				.Select(panel => panel.GetComponentInChildren<MVCS.View.PostCombat.PostCombatTeamMemberElement>().transform.Find("_nameText").GetComponent<UnityEngine.UI.Text>()).ToArray();
			Assert.Equal(new[] { GameHost.PlayerColor, GameHost.EnemyColor }, names.Select(name => name.color));
			Assert.All(names, name => Assert.NotEmpty(name.text));

			// Its share button (on the team tab) makes the snapshot of the result: the agent gives its
			// view the match's profiles and renders it (the snapshot goes once rendered), its header in
			// the result's colour and its rows' names in theirs.
			var shared = new System.Collections.Generic.List<Color>();
			var made = new Tests.Screens.SnapshotMade<Game.Snapshot.PostCombatSnapshotScoreView>(snapshot => shared.AddRange(snapshot.GetComponentsInChildren<Game.Snapshot.BattleScoreTeammateView>()
				.Select(row => row.transform.Find("_playerNameText").GetComponent<UnityEngine.UI.Text>().color)
				.Prepend(snapshot.transform.Find("_header/_resultDataBlock/_backgroundLeft").GetComponent<UnityEngine.UI.Image>().color)));
			int from = AppJobs.Host.Log.Count;
			Tests.Menu.PopupJobTests.Click(view, "ShareButton");
			Assert.True(RunUntil(() => made.Held && made.View == null && view.ShareButton.enabled), Log);
			Assert.IsType<Game.Snapshot.PostCombatSnapshotSettings>(made.Settings);
			Assert.Equal(new[] { GameHost.DrawColor, GameHost.PlayerColor, GameHost.EnemyColor }, shared);
			Assert.DoesNotContain(System.Linq.Enumerable.Skip(AppJobs.Host.Log, from), line => line.StartsWith("Exception"));
		}

		[AppJob]
		public void AMatchThatStartsAtOnceSubmitsItsResultToo()
		{
			AppJobs.BootMenu(GarageReplies);
			// The shipped garage's start delay: the match starts as it loads, before its logger wakes.
			Player.serverCustomParamsData.botStartDelay = 0;
			try
			{
				ANewMatchEndsAtItsTimeAndTheMenuShowsItsSubmittedResult();
			}
			finally
			{
				Player.serverCustomParamsData.botStartDelay = 0.5f;
			}
		}

		// The player's gun destroys the enemy bot and the player leaves: the match's result, whose
		// server reward for destroyed mechs the logger fills in, counts the player's one kill.
		[AppJob]
		public void TheResultsRewardForDestroyedMechsCountsThePlayersKill()
		{
			KOHBotMatch match = StartedBotMatch(5);
			Mech player = SpawnedPlayer();
			Game.Team.Team enemies = Game.Team.TeamManager.GetTeamWithIndex(1 - match.team.index);
			Assert.True(RunUntil(() => match.matchState == MatchState.InProgress && enemies.Members.Count == 1), Log);
			var gun = Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(player)[0].equipment.components[0];
			ResultReply(match.team.index);
			var result = (BattleMechs.Client.Message.Battle.BattleResultMessage)new System.Xml.Serialization.XmlSerializer(typeof(BattleMechs.Client.Message.Battle.BattleResultMessage))
				.Deserialize(new StringReader(File.ReadAllText(Path.Combine(AppJobs.Replies, "battle", "territorycontrol", "submit.xml"))));
			result.rewards.Add(new BattleMechs.Client.Message.Battle.Reward { rewardType = "MECH_DESTROYED", softAmount = 10 });
			Reply("battle/territorycontrol/submit", result);
			try
			{
				Damage((Mech)enemies.Members[0]).AffectHp(new Game.Damage.DamageInfo(1000, gun, 0));
				match.LeaveMatch(GameHost.MenuScene, -1, LeaveMatchReason.leave_gameplayui);
				Assert.True(RunUntil(() => Match.instance == null && MenuContext.MatchmakingController != null, 600), Log);

				var info = ApplicationContext.MatchStorage.LastMatchInfo;
				Assert.True(RunUntil(() => info.battleResult != null && info.battleResult.rewards.Count == 2), Log);
				Assert.Equal(1, info.battleResult.rewards.Single(reward => reward.serverRewardInfo.rewardType == "MECH_DESTROYED").actionsAmount);
			}
			finally
			{
				ResultReply(0);
			}
		}

		[AppJob]
		public void ABotJoinsTheEnemyTeamAndFiresAtThePlayerOnceTheMatchStarts()
		{
			KOHBotMatch match = StartedBotMatch(5);
			Mech player = SpawnedPlayer();
			Game.Team.Team enemies = Game.Team.TeamManager.GetTeamWithIndex(1 - match.team.index);
			Assert.True(RunUntil(() => enemies.Members.Count == 1), Log);
			var bot = ((Mech)enemies.Members[0]).GetComponent<BotMechController>();
			Assert.Equal("Gunner", bot.mech.name);
			Assert.Equal("bot-mech-Gunner", bot.mech.inventoryId);
			Assert.Equal(BaseDistance - GameHost.FrontDistance, Vector3.Distance(bot.transform.position, player.transform.position), 3);

			var aim = Game.Common.Iface.FindIface<Game.Weapon.IAimingController>(bot.mech);
			Vector3 toPlayer = (player.transform.position - bot.transform.position).normalized;
			Assert.True(RunUntil(() => Vector3.Dot(aim.direction, toPlayer) > 0.99f), Log);
			Assert.True(bot.isBotActive);
			Assert.True(RunUntil(() => Damage(player).hp < Damage(player).maxHP), Log);
		}

		// A bot driven by its controller alone, with no behaviours listening for its health, takes
		// the player's damage.
		[AppJob]
		public void ABotWithNoHealthListenerTakesDamage()
		{
			KOHBotMatch match = StartedBotMatch(5);
			BotMechController bot = null;
			Assert.True(RunUntil(() => (bot = UnityEngine.Object.FindObjectOfType<BotMechController>()) != null && bot.isBotActive), Log);
			UnityEngine.Object.DestroyImmediate(bot.GetComponent<BotBehavioursController>());
			try
			{
				float hp = Damage(bot.mech).hp;
				Damage(bot.mech).AffectHp(new Game.Damage.DamageInfo(10, null, 0));
				Assert.True(Damage(bot.mech).hp < hp);
			}
			finally
			{
				match.LeaveMatch(GameHost.MenuScene, -1, LeaveMatchReason.leave_gameplayui);
				Assert.True(RunUntil(() => Match.instance == null && MenuContext.MatchmakingController != null, 600), Log);
			}
		}

		[AppJob]
		public void AfterThePlayersMechIsDestroyedTheCameraSpectatesALivingTeammateUntilThePlayerLeaves()
		{
			KOHBotMatch match = StartedBotMatch();
			Mech player = SpawnedPlayer();
			var camera = (Game.Camera.ThirdPersonCameraController)Game.Camera.CameraController.instance;
			Assert.True(RunUntil(() => match.matchState == MatchState.InProgress && match.team.Members.Count == 2), Log);
			Assert.Same(player.root, camera.bindTransform);
			var wingman = (Mech)match.team.Members[match.team.Members[0] == (Game.Team.ITeamMember)player ? 1 : 0];

			Damage(player).AffectHp(new Game.Damage.DamageInfo(1000, null, 0));
			Assert.Null(Game.Actor.PlayerActor.instance);
			SpectatorController.instance.NextSpectator();

			Assert.Same(wingman.root, camera.bindTransform);

			// The spectator leaves, as its view's leave button does.
			match.LeaveMatch(GameHost.MenuScene, -1, LeaveMatchReason.leave_gameplayui);
			Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && Match.instance == null), Log);
		}

		[AppJob]
		public void TheMatchsQualityChecksRunOnTheShippedPresetsPerEffectSettings()
		{
			StartedBotMatch();
			Game.LOD.DynamicQualitySwitcher switcher = ApplicationContext.DynamicQualitySwitcher;

			// Its first measurement comes half a second after its first check.
			Assert.True(RunUntil(() => switcher.GetAverageFPS() > 0), Log);

			Assert.DoesNotContain(AppJobs.Host.Log, line => line.Contains("DynamicQualitySwitcher"));
			// The shipped preset sets each effect to its one level; the common one turns ads on.
			Assert.Equal("Default", ApplicationContext.QualityService.GetSerializableQuality<Game.LOD.ShadersQuality>().GetCurrentSetting().Level);
			Assert.True(ApplicationContext.QualityService.GetQualityProperties<Game.LOD.CommonQualityProperties>().AdsEnabled);
		}
	}

	[Collection("Engine")]
	public class MatchJobProcessTests
	{
		[Fact]
		public void TheMatchJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(MatchJobTests));
		}
	}
}
