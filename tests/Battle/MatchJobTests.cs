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
	// menu's matchmaking starts a bot match, the location scene and the match prefab come from the
	// builders the test registers (there are no scene or prefab files), and the stand-in server
	// answers with the garage the test keeps.
	[Collection("Engine")]
	public class MatchJobTests
	{
		public const string Location = "Springfield";

		private static GameObject _prefabs;

		private static DiContainer BootMenu()
		{
			DiContainer menu = AppJobs.BootMenu(GarageReplies);
			RegisterBattleContent();
			return menu;
		}

		public const string MechType = "walker";
		public const float MatchSeconds = 4;
		public const float BaseDistance = 30;

		// The player's garage as shipped, with bot matches after a short wait that start half a
		// second after they load, where an empty team loses after a minute, and one mech in the
		// first hangar slot.
		private static void GarageReplies()
		{
			string garage = File.ReadAllText(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml"));
			garage = garage
				.Replace("<botWaitTimings />", "<botWaitTimings><float>0.1</float><float>0.1</float><float>0.1</float></botWaitTimings>")
				.Replace("<maxGamesWithBots>0<", "<maxGamesWithBots>3<")
				.Replace("<BotTeamDestructionTimeout>0<", "<BotTeamDestructionTimeout>60<")
				.Replace("<botStartDelay>0<", "<botStartDelay>0.5<")
				.Replace("<mechs />", "<mechs><MechMessage><hangarSlot>0</hangarSlot><id>mech-1</id><itemId>" + MechType
					+ "</itemId><level>1</level><rank>1</rank><presetIndex>0</presetIndex><slots /></MechMessage></mechs>");
			File.WriteAllText(Path.Combine(AppJobs.Replies, "garagewithtypes2.xml"), garage);
			Reply("battle/territorycontrol/submit", new BattleMechs.Client.Message.Battle.BattleResultMessage
			{
				complete = true,
				rewards = new System.Collections.Generic.List<BattleMechs.Client.Message.Battle.Reward>
				{
					new BattleMechs.Client.Message.Battle.Reward { rewardType = "TOTAL", softAmount = 120 },
				},
			});
		}

		// The location scene and the prefabs the battle loads, as the build packs them: a prefab
		// is an object kept across scenes under an inactive holder.
		private static void RegisterBattleContent()
		{
			if (_prefabs != null)
				return;
			_prefabs = new GameObject("BattlePrefabs");
			_prefabs.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(_prefabs);
			SceneManager.RegisterBuilder(Location, BuildLocation);
			// The bot match lasts a few seconds, puts a bot in each team, logs itself and shows
			// its finish message.
			GameObject matchPrefab = Prefab("Matches/KOHBotMatch");
			var match = matchPrefab.AddComponent<KOHBotMatch>();
			Deserialized(matchPrefab.AddComponent<BotMasterController>()).friendsPresets = new[]
			{
				new BotMasterController.BotsPreset { botIds = new[] { "Wingman" } },
			};
			Set(match, "_maxMatchDuration", MatchSeconds);
			Set(match, "_matchLoggerPrefab", Prefab("Matches/BotKOHLogger").AddComponent<Game.Logger.BotKOHLogger>());
			Set(match, "_matchAdditiveScene", new[] { "UI/Battle/MatchFinishMessage" });
			GameObject finish = Prefab("UI/Battle/MatchFinishMessage");
			var message = finish.AddComponent<MatchFinishMessage>();
			foreach (string block in new[] { "_teamBlock", "_win", "_lose", "_draw" })
			{
				var child = new GameObject(block);
				child.transform.SetParent(finish.transform, false);
				Set(message, block, child);
			}
			Set(message, "_winDesc", finish.AddComponent<UnityEngine.UI.Text>());
			Set(message, "_loseDesc", finish.GetComponent<UnityEngine.UI.Text>());
			Set(message, "_showMessageTimeout", 0.2f);
			Set(message, "_leaveTimeout", 0.2f);
			RegisterMech();
			RegisterBots();
			// The multi-kill banner the match context puts up.
			Prefab("UI/InfoElements/MultiKill").AddComponent<GameUI.MultiKillView>();
			// The menu's picture shown while the battle loads.
			GameObject battleBg = Prefab("UI/battlebg");
			var backImage = new GameObject("BackImage");
			backImage.transform.SetParent(battleBg.transform, false);
			backImage.AddComponent<MeshRenderer>().sharedMaterial = new Material("BattleBg");
			Set(battleBg.AddComponent<BattleBgShower>(), "_backImage", backImage.GetComponent<MeshRenderer>());
		}

		// The mech of the player's garage: its prefab and the providers that find it by type,
		// level and rank.
		private static void RegisterMech()
		{
			MechPrefab("Mechs/" + MechType);
			Provider<MechConfigProviderAsset>();
			Provider<MechProviderAsset>(MechType + "#1#1");
		}

		// A mech prefab: a body the engine moves and animates, the mech, its turret aiming and
		// its damage.
		private static GameObject MechPrefab(string path)
		{
			GameObject mech = Prefab(path);
			mech.AddComponent<Rigidbody>();
			mech.AddComponent<Animator>();
			var turret = new GameObject("Turret");
			turret.transform.SetParent(mech.transform, false);
			Set(Deserialized(mech.AddComponent<Mech>()), "_aimingControllerComponent", Deserialized(turret.AddComponent<Game.Weapon.Turret>()));
			Deserialized(mech.AddComponent<Game.Damage.DamageController>()).maxHP = 100;
			return mech;
		}

		// The bots the match's bot master hands out, the wingman to the player's team and the
		// gunner to the enemy: a mech driven by its bot controller, whose behaviour at the match
		// start is to aim at the nearest enemy.
		private static void RegisterBots()
		{
			var entries = new[] { "Wingman", "Gunner" };
			foreach (string name in entries)
			{
				GameObject bot = MechPrefab("Bots/" + name);
				var controller = Deserialized(bot.AddComponent<BotMechController>());
				controller.nickName = name;
				controller.debugServerProperties.playerId = "bot-" + name;
				controller.debugServerProperties.mechId = "bot-mech-" + name;
				var behaviours = Deserialized(bot.AddComponent<BotBehavioursController>());
				foreach (var f in typeof(BotBehavioursController).GetFields())
					if (f.FieldType == typeof(BotBehavioursController.BotBehaviours))
						f.SetValue(behaviours, BotBehavioursController.BotBehaviours.IgnoreThisEvent);
				behaviours.onMatchStartedBehaviour = BotBehavioursController.BotBehaviours.ShootNearestEnemy;
			}
			Provider<BotProviderAsset>(entries);
		}

		// A resource provider asset as the build holds it: enabled with its entries (each id's
		// prefab under Mechs/ or Bots/).
		private static void Provider<T>(params string[] ids) where T : ScriptableObject
		{
			T asset = ScriptableObject.CreateInstance<T>();
			if (ids.Length == 0)
				return;
			Set(asset, "_resources", Array.ConvertAll(ids, id => new Game.Resource.ResourceEntry
			{
				id = id,
				path = (typeof(T) == typeof(BotProviderAsset) ? "Bots/" : "Mechs/") + id.Split('#')[0],
			}));
			typeof(T).GetMethod("OnEnable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(asset, null);
		}

		// A component as the engine deserializes it: no serialized string, array or field of a
		// serializable class is null.
		private static T Deserialized<T>(T component) where T : Component
		{
			for (Type t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(component) != null)
						continue;
					if (f.FieldType == typeof(string))
						f.SetValue(component, "");
					else if (f.FieldType.IsArray)
						f.SetValue(component, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else if (f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute), false)
						&& !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
						f.SetValue(component, Activator.CreateInstance(f.FieldType));
				}
			return component;
		}

		// Sets a serialized field, as the prefab would.
		private static void Set(object component, string field, object value)
		{
			for (Type t = component.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (f != null)
				{
					f.SetValue(component, value);
					return;
				}
			}
			throw new MissingFieldException(component.GetType().FullName, field);
		}

		// The location: its battle camera, and a base for each team, the second one to the east
		// of the first.
		private static void BuildLocation()
		{
			var level = new GameObject("Level");
			level.SetActive(false);
			var bases = new Transform[2];
			for (int i = 0; i < bases.Length; i++)
			{
				bases[i] = new GameObject("Base" + i).transform;
				bases[i].SetParent(level.transform, false);
				bases[i].position = new Vector3(BaseDistance * i, 0, 0);
				bases[i].gameObject.layer = LayerMask.NameToLayer("Team" + i);
			}
			// The battle camera and what it spectates.
			var camera = new GameObject("BattleCamera");
			camera.transform.SetParent(level.transform, false);
			camera.AddComponent<Camera>();
			Deserialized(camera.AddComponent<Game.Camera.ThirdPersonCameraController>());
			camera.AddComponent<SpectatorController>();
			var points = level.AddComponent<SpawnPoints>();
			Set(points, "_matchTypeMask", Game.Match.MatchType.BotKOH);
			Set(points, "_spawnPointSets", new[] { new SpawnPointSet { spawnPoints = bases } });
			level.SetActive(true);
		}

		private static GameObject Prefab(string path)
		{
			var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.transform.SetParent(_prefabs.transform, false);
			Resources.Register(path, go);
			return go;
		}

		private static KOHBotMatch StartedBotMatch()
		{
			BootMenu();
			if (Match.instance == null)
			{
				// The menu's fader blurs its capture of the screen with its shader (the host's
				// menu scene gives it none).
				MenuContext.CoreGameUI.UIRoot.FadeInOutController.blurShader = Shader.Find("Hidden/FastBlur");
				MenuContext.MatchmakingController.StartMatchmaking();
			}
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
