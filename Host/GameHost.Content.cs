// The engine content the code loads beyond the bootstrap objects: the resource provider assets of
// ResourcesInit, the menu's screens, the battle location scenes, and the
// prefabs of the bot and online matches, the mechs, the bots and the battle's UI. There is no art: each is a blank placeholder holding the components the code
// fetches from it, with the serialized values the code implies (empty, never null, where the
// engine deserializes a string, an array or a serializable class).
using System;
using System.Reflection;
using Game.Match;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public sealed partial class GameHost
	{
		/// <summary>The location scene of a bot match (BotMatchStarter's map).</summary>
		public const string BattleLocation = "Springfield";

		/// <summary>The location scene of an online match (the hangar server's room names it).</summary>
		public const string OnlineLocation = "Hillside";

		/// <summary>The mech type of the build's placeholder mech (level 1, rank 1).</summary>
		public const string MechType = "walker";

		/// <summary>The bots the bot master hands out: the first to the player's team, the second to the enemy.</summary>
		public static readonly string[] Bots = { "Wingman", "Gunner" };

		/// <summary>How far apart the two teams' bases of the location are.</summary>
		public const float BaseDistance = 30;

		// The provider assets ResourcesInit holds (by its field), made once a run, each enabled
		// with its entries (an id's prefab under Mechs/ or Bots/).
		private static System.Collections.Generic.Dictionary<string, ScriptableObject> _providers;

		private static void RegisterProviders()
		{
			_providers = new System.Collections.Generic.Dictionary<string, ScriptableObject>
			{
				{ "_actorProviderObject", Provider<MechProviderAsset>("Mechs/", MechType + "#1#1") },
				{ "_actorConfigProviderObject", Provider<MechConfigProviderAsset>(null) },
				{ "_hangarEquipProviderObject", Provider<Game.Equipment.HangarEquipmentProviderAsset>(null) },
				{ "_hangarMechsProviderObject", Provider<HangarMechProviderAsset>(null) },
				{ "_equipmentProviderObject", Provider<Game.Equipment.EquipmentProviderAsset>(null) },
				{ "_equipmentConfigProviderObject", Provider<Game.Equipment.EquipmentConfigProviderAsset>(null) },
				{ "_botsProviderObject", Provider<BotProviderAsset>("Bots/", Bots) },
				{ "_skinProviderObject", Provider<Game.Skin.SkinProviderAsset>(null) },
			};
		}

		private static void SetProviders(Component init)
		{
			foreach (var provider in _providers)
				Set(init, provider.Key, provider.Value);
		}

		// An asset with no folder lists no entries.
		private static T Provider<T>(string folder, params string[] ids) where T : ScriptableObject
		{
			T asset = ScriptableObject.CreateInstance<T>();
			Set(asset, "_resources", Array.ConvertAll(ids, id => new Game.Resource.ResourceEntry { id = id, path = folder + id.Split('#')[0] }));
			Set(asset, "_autoFillFromPath", "");
			// Enabled again with its entries, as the deserialized asset is.
			typeof(T).GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(asset, null);
			return asset;
		}

		// The menu's screens, each loaded by ScreensManager from UI/Screens/ by its name: a blank
		// screen, which registers itself with the screens manager as it wakes.
		private static void RegisterScreens()
		{
			foreach (string screen in Enum.GetNames(typeof(GameUI.ScreensManager.Screens)))
				Prefab("UI/Screens/" + screen, "GameUI.UIScreen");
		}

		// The prefabs a battle loads.
		private static void RegisterBattleAssets()
		{
			// The bot match puts a bot in each team, logs itself and shows its finish message.
			GameObject matchPrefab = Prefab("Matches/KOHBotMatch");
			var match = matchPrefab.AddComponent<KOHBotMatch>();
			Deserialized(matchPrefab.AddComponent<BotMasterController>()).friendsPresets = new[]
			{
				new BotMasterController.BotsPreset { botIds = new[] { Bots[0] } },
			};
			Set(match, "_matchLoggerPrefab", Prefab("Matches/BotKOHLogger").AddComponent<Game.Logger.BotKOHLogger>());
			Set(match, "_matchAdditiveScene", new[] { "UI/Battle/MatchFinishMessage" });
			GameObject finish = Prefab("UI/Battle/MatchFinishMessage");
			var message = finish.AddComponent<MatchFinishMessage>();
			foreach (string block in new[] { "_teamBlock", "_win", "_lose", "_draw" })
				Set(message, block, Child(finish, block));
			Set(message, "_winDesc", finish.AddComponent<UnityEngine.UI.Text>());
			Set(message, "_loseDesc", finish.GetComponent<UnityEngine.UI.Text>());
			Set(message, "_showMessageTimeout", 0.2f);
			Set(message, "_leaveTimeout", 0.2f);

			// The online match starts half a second after the master client sets it up, lasts ten
			// minutes, leaves an empty team's defeat to the server, logs itself and shows its finish
			// message.
			var online = Deserialized(Prefab("Matches/KOHMatch").AddComponent<KOHMatch>());
			Set(online, "_matchStartTimeout", 0.5f);
			Set(online, "_maxMatchDuration", 600f);
			Set(online, "_teamDestructedTimeout", -1f);
			Set(online, "_matchAdditiveScene", new[] { "UI/Battle/MatchFinishMessage" });
			Set(online, "_matchLoggerPrefab", Prefab("Matches/KOHLogger").AddComponent<Game.Logger.KOHLogger>());

			// The player's mech is a networked object: its view and its network parts.
			GameObject mech = MechPrefab("Mechs/" + MechType);
			mech.AddComponent<PhotonView>();
			mech.AddComponent<NetMech>();
			foreach (string name in Bots)
				BotPrefab(name);

			// The multi-kill banner the match context puts up.
			Prefab("UI/InfoElements/MultiKill", "GameUI.MultiKillView");
			// The picture shown while the battle loads.
			GameObject battleBg = Prefab("UI/battlebg");
			GameObject backImage = Child(battleBg, "BackImage");
			backImage.AddComponent<MeshRenderer>().sharedMaterial = new Material("BattleBg");
			Set(battleBg.AddComponent<BattleBgShower>(), "_backImage", backImage.GetComponent<MeshRenderer>());
		}

		// A mech: a body the engine moves and animates, the mech, its turret aiming and its damage.
		private static GameObject MechPrefab(string path)
		{
			GameObject mech = Prefab(path);
			mech.AddComponent<Rigidbody>();
			mech.AddComponent<Animator>();
			GameObject turret = Child(mech, "Turret");
			Set(Deserialized(mech.AddComponent<Mech>()), "_aimingControllerComponent", Deserialized(turret.AddComponent<Game.Weapon.Turret>()));
			Deserialized(mech.AddComponent<Game.Damage.DamageController>()).maxHP = 100;
			return mech;
		}

		// A bot: a mech driven by its bot controller, whose behaviour at the match start is to aim
		// at the nearest enemy and which ignores every other event.
		private static void BotPrefab(string name)
		{
			GameObject bot = MechPrefab("Bots/" + name);
			var controller = Deserialized(bot.AddComponent<BotMechController>());
			controller.nickName = name;
			controller.debugServerProperties.playerId = "bot-" + name;
			controller.debugServerProperties.mechId = "bot-mech-" + name;
			var behaviours = Deserialized(bot.AddComponent<BotBehavioursController>());
			foreach (FieldInfo f in typeof(BotBehavioursController).GetFields())
				if (f.FieldType == typeof(BotBehavioursController.BotBehaviours))
					f.SetValue(behaviours, BotBehavioursController.BotBehaviours.IgnoreThisEvent);
			behaviours.onMatchStartedBehaviour = BotBehavioursController.BotBehaviours.ShootNearestEnemy;
		}

		// A location: its battle camera and what it spectates, and a base for each team, the
		// second to the east of the first, spawn points for the matches of the mask.
		private static void BuildLocation(MatchType matchTypes)
		{
			GameObject level = Inactive("Level");
			var bases = new Transform[2];
			for (int i = 0; i < bases.Length; i++)
			{
				bases[i] = Child(level, "Base" + i).transform;
				bases[i].position = new Vector3(BaseDistance * i, 0, 0);
				bases[i].gameObject.layer = LayerMask.NameToLayer("Team" + i);
			}
			GameObject camera = Child(level, "BattleCamera");
			camera.AddComponent<Camera>();
			Deserialized(camera.AddComponent<Game.Camera.ThirdPersonCameraController>());
			camera.AddComponent<SpectatorController>();
			var points = level.AddComponent<SpawnPoints>();
			Set(points, "_matchTypeMask", matchTypes);
			Set(points, "_spawnPointSets", new[] { new SpawnPointSet { spawnPoints = bases } });
			level.SetActive(true);
		}

		// A component as the engine deserializes it: no serialized string, array or field of a
		// serializable class is null.
		private static T Deserialized<T>(T component) where T : Component
		{
			for (Type t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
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
	}
}
