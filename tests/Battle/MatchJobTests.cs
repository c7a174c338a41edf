using System;
using System.IO;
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
	// menu's matchmaking starts a bot match, the location scene and the match, mech and bot
	// prefabs are the host's, and the stand-in server answers with the garage the test keeps.
	[Collection("Engine")]
	public class MatchJobTests
	{
		public const string Location = GameHost.BattleLocation;
		public const float BaseDistance = GameHost.BaseDistance;
		public const float MatchSeconds = 4;

		// The host's bot match, made to last a few seconds.
		private static DiContainer BootMenu()
		{
			DiContainer menu = AppJobs.BootMenu(GarageReplies);
			var match = Resources.Load<GameObject>("Matches/KOHBotMatch").GetComponent<Match>();
			typeof(Match).GetField("_maxMatchDuration", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(match, MatchSeconds);
			return menu;
		}

		// The player's garage as shipped, with bot matches after a short wait that start half a
		// second after they load, where an empty team loses after a minute, the battle chests on,
		// and one of the host's mechs in the first hangar slot.
		private static void GarageReplies()
		{
			string garage = File.ReadAllText(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml"));
			garage = garage
				.Replace("<botWaitTimings />", "<botWaitTimings>" + string.Concat(System.Linq.Enumerable.Repeat("<float>0.1</float>", 6)) + "</botWaitTimings>")
				.Replace("<maxGamesWithBots>0<", "<maxGamesWithBots>6<")
				.Replace("<BotTeamDestructionTimeout>0<", "<BotTeamDestructionTimeout>60<")
				.Replace("<botStartDelay>0<", "<botStartDelay>0.5<")
				.Replace("<BattleChestsEnabled>false<", "<BattleChestsEnabled>true<")
				.Replace("<mechs />", "<mechs><MechMessage><hangarSlot>0</hangarSlot><id>mech-1</id><itemId>" + GameHost.MechType
					+ "</itemId><level>1</level><rank>1</rank><presetIndex>0</presetIndex><slots /></MechMessage></mechs>");
			File.WriteAllText(Path.Combine(AppJobs.Replies, "garagewithtypes2.xml"), garage);
			File.WriteAllText(Path.Combine(AppJobs.Replies, "garage2.xml"), garage);
			// The match's result: its reward and experience, and the battle chests' honor after it
			// (the honor reward the match earned takes it from 20 to 45).
			Reply("battle/territorycontrol/submit", new BattleMechs.Client.Message.Battle.BattleResultMessage
			{
				complete = true,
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

		private static KOHBotMatch StartedBotMatch()
		{
			BootMenu();
			if (Match.instance == null)
				MenuContext.MatchmakingController.StartMatchmaking();
			Assert.True(RunUntil(() => Match.instance is KOHBotMatch), Log);
			return (KOHBotMatch)Match.instance;
		}

		// The player's mech of this match (the one of a match left before is destroyed).
		private static Mech PlayerMech
		{
			get
			{
				var mech = Game.Actor.PlayerActor.instance as Mech;
				return mech == null ? null : mech;
			}
		}

		private static Mech SpawnedPlayer()
		{
			// As the spawn panel's presenter does once the match has the garage.
			if (PlayerMech == null)
				MatchContext.SpawnService.MatchGarageLoadedMessage(new MatchGarageLoadedMessage());
			Assert.True(RunUntil(() => PlayerMech != null), Log);
			return PlayerMech;
		}

		[AppJob]
		public void MatchmakingStartsABotMatchInItsLocationWithAMatchContext()
		{
			StartedBotMatch();

			Assert.Equal(Location, SceneManager.GetActiveScene().name);
			Assert.NotNull(App.Instance.FindContext("MatchContext"));
			Assert.NotNull(MatchContext.SpawnService);
		}

		[AppJob]
		public void ThePlayersGarageMechSpawnsIntoThePlayersTeam()
		{
			KOHBotMatch match = StartedBotMatch();

			Mech mech = SpawnedPlayer();

			Assert.Equal("mech-1", mech.inventoryId);
			Assert.Equal(Player.name, mech.name);
			Assert.Contains(mech, match.team.Members);
		}

		[AppJob]
		public void AtTheEndOfItsTimeTheMatchLogsItsResultAndGoesBackToTheMenu()
		{
			KOHBotMatch match = StartedBotMatch();
			SpawnedPlayer();
			MatchState finished = MatchState.NotStarted;
			match.MatchFinishedEvent += (state, previous) => finished = state;

			Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && Match.instance == null), Log);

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

		// The match's result, as the post-combat screen shows it: its mediator runs the scenario of
		// the match just left (a bot match), whose widgets show the reward, honor and experience.
		[AppJob]
		public void AfterABotMatchThePostCombatScreenShowsItsRewardHonorAndExperience()
		{
			StartedBotMatch();
			SpawnedPlayer();
			Func<GameUI.ScreensManager> screens = () => MenuContext.CoreGameUI.UIRoot.ScreensManager;
			Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && MenuContext.CoreGameUI != null
				&& !screens().InTransition && screens().GetCurrentScreenType() == GameUI.ScreensManager.Screens.PostCombat), Log);
			var view = screens().currentScreen.GetComponentInChildren<MVCS.View.PostCombat.PostCombatView>();
			var info = ApplicationContext.MatchStorage.LastMatchInfo;
			Assert.True(RunUntil(() => info.battleResult != null && !view.LoadingSymbolObject.activeSelf), Log);
			AppJobs.Host.Step();

			// The player skips the widgets' counting up, as the skip button does.
			view.OnSkipAnimationButtonClicked();
			AppJobs.Host.Step();

			var rewards = new Solvovel.App.Components.Links.LinkNode().SetRoot(view.BattleChestsWidget.transform);
			Assert.Equal("120", rewards.GetComponent<UnityEngine.UI.Text>("#matchRewardsInfoPanel#rewards#silverReward#value").text);
			Assert.Equal("+25", rewards.GetComponent<UnityEngine.UI.Text>("#matchRewardsInfoPanel#valPanel#honorVal").text);
			Assert.Equal("+30", rewards.GetComponent<UnityEngine.UI.Text>("#matchRewardsInfoPanel#valPanel#expVal").text);
		}

		[AppJob]
		public void ABotJoinsTheEnemyTeamAndAimsAtThePlayerOnceTheMatchStarts()
		{
			KOHBotMatch match = StartedBotMatch();
			Mech player = SpawnedPlayer();
			Game.Team.Team enemies = Game.Team.TeamManager.GetTeamWithIndex(1 - match.team.index);
			Assert.True(RunUntil(() => enemies.Members.Count == 1), Log);
			var bot = ((Mech)enemies.Members[0]).GetComponent<BotMechController>();
			Assert.Equal("Gunner", bot.mech.name);
			Assert.Equal("bot-mech-Gunner", bot.mech.inventoryId);
			Assert.Equal(BaseDistance, Vector3.Distance(bot.transform.position, player.transform.position), 3);

			var aim = Game.Common.Iface.FindIface<Game.Weapon.IAimingController>(bot.mech);
			Vector3 toPlayer = (player.transform.position - bot.transform.position).normalized;
			Assert.True(RunUntil(() => Vector3.Dot(aim.direction, toPlayer) > 0.99f), Log);
			Assert.True(bot.isBotActive);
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

			Game.Common.Iface.FindIface<Game.Damage.IDamageController>(player).AffectHp(new Game.Damage.DamageInfo(1000, null, 0));
			Assert.Null(Game.Actor.PlayerActor.instance);
			SpectatorController.instance.NextSpectator();

			Assert.Same(wingman.root, camera.bindTransform);

			// The spectator leaves, as its view's leave button does.
			match.LeaveMatch(GameHost.MenuScene, -1, LeaveMatchReason.leave_gameplayui);
			Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && Match.instance == null), Log);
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
