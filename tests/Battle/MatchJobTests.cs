using System;
using System.IO;
using Game.Core;
using Game.Match;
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

		// The player's garage as shipped, with bot matches after a short wait and one mech in
		// the first hangar slot.
		private static void GarageReplies()
		{
			string garage = File.ReadAllText(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml"));
			garage = garage
				.Replace("<botWaitTimings />", "<botWaitTimings><float>0.1</float></botWaitTimings>")
				.Replace("<maxGamesWithBots>0<", "<maxGamesWithBots>1<")
				.Replace("<mechs />", "<mechs><MechMessage><hangarSlot>0</hangarSlot><id>mech-1</id><itemId>" + MechType
					+ "</itemId><level>1</level><rank>1</rank><presetIndex>0</presetIndex><slots /></MechMessage></mechs>");
			File.WriteAllText(Path.Combine(AppJobs.Replies, "garagewithtypes2.xml"), garage);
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
			SceneManager.RegisterBuilder(Location, () => new GameObject("Level"));
			Prefab("Matches/KOHBotMatch").AddComponent<KOHBotMatch>();
			RegisterMech();
			// The multi-kill banner the match context puts up.
			Prefab("UI/InfoElements/MultiKill").AddComponent<GameUI.MultiKillView>();
			// The menu's picture shown while the battle loads.
			GameObject battleBg = Prefab("UI/battlebg");
			var backImage = new GameObject("BackImage");
			backImage.transform.SetParent(battleBg.transform, false);
			backImage.AddComponent<MeshRenderer>().sharedMaterial = new Material("BattleBg");
			Set(battleBg.AddComponent<BattleBgShower>(), "_backImage", backImage.GetComponent<MeshRenderer>());
		}

		// The mech of the player's garage: its prefab (a body the engine moves, the mech, and its
		// turret aiming) and the providers that find it by type, level and rank.
		private static void RegisterMech()
		{
			GameObject mech = Prefab("Mechs/" + MechType);
			mech.AddComponent<Rigidbody>();
			var turret = new GameObject("Turret");
			turret.transform.SetParent(mech.transform, false);
			Set(Deserialized(mech.AddComponent<Mech>()), "_aimingControllerComponent", Deserialized(turret.AddComponent<Game.Weapon.Turret>()));
			Provider<MechConfigProviderAsset>();
			Provider<MechProviderAsset>(MechType + "#1#1", "Mechs/" + MechType);
		}

		// A resource provider asset as the build holds it: enabled with its entries.
		private static void Provider<T>(string id = null, string path = null) where T : ScriptableObject
		{
			T asset = ScriptableObject.CreateInstance<T>();
			if (id == null)
				return;
			Set(asset, "_resources", new[] { new Game.Resource.ResourceEntry { id = id, path = path } });
			typeof(T).GetMethod("OnEnable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(asset, null);
		}

		// A component as the engine deserializes it: no serialized string or field of a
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

		[AppJob]
		public void MatchmakingStartsABotMatchInItsLocationWithAMatchContext()
		{
			KOHBotMatch match = StartedBotMatch();

			Assert.Equal(Location, SceneManager.GetActiveScene().name);
			Assert.NotNull(App.Instance.FindContext("MatchContext"));
			Assert.NotNull(MatchContext.SpawnService);
		}

		[AppJob]
		public void ThePlayersGarageMechSpawnsIntoThePlayersTeam()
		{
			KOHBotMatch match = StartedBotMatch();

			// As the spawn panel's presenter does once the match has the garage.
			MatchContext.SpawnService.MatchGarageLoadedMessage(new MatchGarageLoadedMessage());

			Assert.True(RunUntil(() => Game.Actor.PlayerActor.instance != null), Log);
			var mech = (Mech)Game.Actor.PlayerActor.instance;
			Assert.Equal("mech-1", mech.inventoryId);
			Assert.Equal(Player.name, mech.name);
			Assert.Contains(mech, match.team.Members);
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
