// The battle content (DESIGN.md "Engine content"): the provider assets of ResourcesInit with their
// mechs, bots and weapons, the match prefabs with their loggers and finish message, the battle UI
// and the location scenes, made by the one builder (GameHost.Content.Builder.cs). The tables here
// hold only what the code cannot tell: the classes of a prefab beside the one its path names, the
// values a battle needs (a match's duration, a mech's motion and target settings, a weapon's
// shots), and the parts of a prefab that fields refer to (mount points, colliders).
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Match;
using UnityEngine;
using UnityEngine.EventSystems;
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

		/// <summary>The equipment ids of the build's weapons, one of each kind the code has.</summary>
		public static readonly string[] Weapons = { "gun", "burst", "charge", "rocket", "laser", "stream", "arc", "shocktrain", "swarm", "delayed", "magnum", "lock", "shield" };

		/// <summary>How far apart the two teams' bases of the location are.</summary>
		public const float BaseDistance = 30;

		/// <summary>How far ahead of its base a team's second member spawns.</summary>
		public const float FrontDistance = 5;

		/// <summary>How long a bot match lasts (seconds).</summary>
		public const float BotMatchSeconds = 15;

		/// <summary>The capture zone of a location: halfway between the bases, to the north, and its radius.</summary>
		public static readonly Vector3 ZonePosition = new Vector3(BaseDistance / 2, 0, 20);
		public const float ZoneRadius = 5;

		/// <summary>The prefab of a location's capture zone, which the locations hold copies of.</summary>
		public const string CaptureZonePrefab = "Locations/CaptureZone";

		/// <summary>
		/// The battle content for a run of the engine without the app (as tests of fights run it,
		/// after EngineLoop.Reset): the prefabs of the matches, mechs, bots and weapons with the
		/// providers listing them, and the location scenes.
		/// </summary>
		public static void RegisterBattleContent()
		{
			_prefabs = new GameObject("Prefabs");
			_prefabs.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(_prefabs);
			RegisterProviders();
			RegisterBattleAssets();
			RegisterLocations();
		}

		// The location scenes: a bot match's and an online match's of each mode.
		private static void RegisterLocations()
		{
			SceneManager.RegisterBuilder(BattleLocation, () => BuildLocation(MatchType.BotKOH));
			SceneManager.RegisterBuilder(OnlineLocation, () => BuildLocation(MatchType.KOH | MatchType.KingOfTheHill | MatchType.FreeForAll));
		}

		// The provider assets ResourcesInit holds (by its field), made once a run, each enabled
		// with its entries (an id's prefab under Mechs/, HangarMechs/, Bots/ or Equipment/).
		private static Dictionary<string, ScriptableObject> _providers;

		private static void RegisterProviders()
		{
			_providers = new Dictionary<string, ScriptableObject>
			{
				{ "_actorProviderObject", Provider<MechProviderAsset>("Mechs/", Array.ConvertAll(MechTypes, id => id + "#1#1")) },
				{ "_actorConfigProviderObject", Provider<MechConfigProviderAsset>("Mechs/Configs/", MechTypes) },
				{ "_hangarEquipProviderObject", Provider<Game.Equipment.HangarEquipmentProviderAsset>(null) },
				{ "_hangarMechsProviderObject", Provider<HangarMechProviderAsset>("HangarMechs/", MechTypes) },
				{ "_equipmentProviderObject", Provider<Game.Equipment.EquipmentProviderAsset>("Equipment/", Array.ConvertAll(Equipments, id => id + "#1#1")) },
				{ "_equipmentConfigProviderObject", Provider<Game.Equipment.EquipmentConfigProviderAsset>("Equipment/Configs/", Equipments) },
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
			return (T)Asset(typeof(T), 1, new List<Type>(), ("_resources", Array.ConvertAll(ids, id => new Game.Resource.ResourceEntry { id = id, path = folder + id.Split('#')[0] })));
		}

		// The prefabs a battle loads.
		private static void RegisterBattleAssets()
		{
			// The bot match puts a bot in each team, lasts a short while, logs itself and shows its
			// finish message.
			GameObject botLogger = Build("Matches/BotKOHLogger", "Game.Logger.BotKOHLogger").gameObject;
			Component botMatch = Build("Matches/KOHBotMatch", "KOHBotMatch",
				("_maxMatchDuration", BotMatchSeconds), ("_matchLoggerPrefab", botLogger), ("_matchAdditiveScene", MatchScenes["KOHBotMatch"]));
			Built(botMatch.gameObject, "BotMasterController",
				("friendsPresets", new[] { new BotMasterController.BotsPreset { botIds = new[] { Bots[0] } } }));

			// The online match of each mode starts half a second after the master client sets it up,
			// lasts ten minutes, leaves an empty team's defeat to the server, logs itself (a team
			// deathmatch with its own logger) and shows its finish message.
			GameObject logger = Build("Matches/KOHLogger", "Game.Logger.KOHLogger").gameObject;
			GameObject tdmLogger = Build("Matches/TDMLogger", "Game.Logger.TDMLogger").gameObject;
			foreach (var (name, kind, log) in new[] { ("KOHMatch", "KOHMatch", logger), ("TDMMatch", "Game.Match.TDMMatch", tdmLogger),
				("KingOfTheHillMatch", "Game.Match.KingOfTheHillMatch", logger), ("FreeForAllMatch", "FreeForAllMatch", logger) })
				Build("Matches/" + name, kind, ("_matchStartTimeout", 0.5f), ("_maxMatchDuration", 600f),
					("_teamDestructedTimeout", -1f), ("_matchAdditiveScene", MatchScenes[name]), ("_matchLoggerPrefab", log));

			// The player's mech is a networked object: its view and its network parts.
			GameObject mech = MechPrefab("Mechs/" + MechType);
			mech.AddComponent<PhotonView>();
			Built(mech, "NetMech");
			foreach (string name in Bots)
				BotPrefab(name);

			Weapon("gun", "Game.Weapon.ParticleGun", ("_projectileSpeed", 200f));
			Built(Weapon("burst", "Game.Weapon.ParticleGun", ("_projectileSpeed", 200f)), "Game.Weapon.WeaponBurstController", ("_burstLength", 3), ("_burstInterval", 1f));
			Weapon("charge", "Game.Weapon.ChargeParticleGun", ("_projectileSpeed", 200f), ("_maxCharge", 5), ("_chargeRate", 2f));
			// The rockets, one a second, leave at 20 to 30 m/s and speed up to their full 40 m/s.
			Weapon("rocket", "Game.Weapon.RocketLauncher", ("_damageRadius", 4f), ("_numRocketsPerShot", 1), ("_projectileSpeed", 40f),
				("_startSpeedMin", 20f), ("_startSpeedRange", 10f), ("_rocketAcceleration", 20f), ("_shotInterval", 1f));
			Weapon("laser", "Game.Weapon.Laser");

			// The battle UI the location's gameplay controller loads: the HUD, the spawn panel,
			// whose presenter hands the match's garage on to the spawn service, and the provider of
			// the keyboard hints its controls ask for (a hint a text on a picture, a prefab of its own).
			Component label = Built(BlankChild(_prefabs, "KeyboardLabel"), "KeyboardLabel", ("#Label", new Part("UnityEngine.UI.Text")));
			Component ui = Build("UI/GameplayUI", "GameplayUI", ("", new Part("KeyboardLabelProvider", ("labelPrefab", label))));
			// The HUD's look pad turns the camera and fires the player's weapons through its weapon
			// buttons, one for each of the four fire buttons the slots name. Its fire-all button
			// sits on the pad: the editor's event trigger passes the button's press and release to
			// the button's delay controller, which the pad reads.
			GameObject pad = BlankChild((GameObject)ValueAt(ui, "_hud"), "LookPad");
			Component lookPad = Built(pad, "WeaponLookPad", ("_fireAllBtn._touchPad", pad),
				("_weaponManager", new Part("WeaponButtonsController", ("_fireButtons", Array.ConvertAll(new Part[4], none => new Part("Game.UI.WeaponButton", WeaponButtonColors))),
					("_fireAllButton", new Part("Game.UI.WeaponButton", FireAllButtonColors)))));
			var fireAll = (Component)ValueAt(lookPad, "_fireAllBtn");
			var events = fireAll.gameObject.AddComponent<EventTrigger>();
			foreach (var type in new[] { EventTriggerType.PointerDown, EventTriggerType.PointerUp })
			{
				var entry = new EventTrigger.Entry { eventID = type };
				entry.callback.AddPersistentListener(fireAll, "On" + type);
				events.triggers.Add(entry);
			}
			// The battle UI is a canvas, which gives its pictures their size on the screen.
			ui.gameObject.AddComponent<Canvas>();
			// The HUD's move stick steers the player's mech (as far as a drag of its radius goes).
			Built(BlankChild((GameObject)ValueAt(ui, "_hud"), "MoveStick"), "Game.UI.MoveJoystick", ("_maxRadius", StickRadius), ("_speedScale", 1f));
			// The spawn panel holds a slot element for each hangar slot, a mech's picked by a click
			// on it, its picture drawn by a renderer.
			Part slot = new Part("SpawnElementView", ("_mechSlot._renderer", new Part("EquipmentRenderer")), ("_mechSlot", new Handler("OnClick")));
			Component spawnPanel = Built(Child(ui.gameObject, "SpawnPanel"), "SpawnPanel", ("SpawnElementsView", Enumerable.Repeat(slot, HangarSlots).ToArray()));
			// Each slot shows its mech's picture (its renderer's) and its name and level.
			foreach (Component element in (Array)ValueAt(spawnPanel, "SpawnElementsView"))
			{
				((List<UnityEngine.UI.RawImage>)ValueAt(element, "_mechSlot._mechSprites")).Add(((Component)ValueAt(element, "_mechSlot._renderer")).GetComponent<UnityEngine.UI.RawImage>());
				SetPath(element, "_mechSlot._mechInfos", new Part("ItemNameAndLevelBlock"));
			}
			// Its spawn point button, with the beacon it shows, is hidden but in the modes with a map.
			var pointButton = (GameObject)ValueAt(spawnPanel, "_selectPointButton");
			((Component)ValueAt(spawnPanel, "_pointKohBeaconProvider")).transform.SetParent(pointButton.transform, false);
			pointButton.SetActive(false);
			// The map panel, with the map its loader puts in it (the location's, else the default
			// one) and links to the panel and the layers, links the prefabs leave empty; on the map
			// a spawn point is a marker, whose click chooses it.
			GameObject mapPanel = Built(Child(ui.gameObject, "MapPanel"), "MapPanelView").gameObject;
			Built(Child(mapPanel, "Map"), "Game.UI.Battle.Map.MapForSceneLoader", ("_mapPanel", mapPanel), ("_mapMechs.MapInfo", null), ("_mapBeacons.MapInfo", null),
				("_mapSpawnPoints.MapInfo", null), ("_mapSpawnPoints._spawnPointMarker", new Part("Game.UI.Battle.Map.SpawnPointView", ("gameObject", new Handler("OnClick")))));
			foreach (string map in new[] { "Scene" + BattleLocation, "Scene" + OnlineLocation, "MapDefault" })
				Build("UI/Battle/Maps/" + map, "Game.UI.Battle.Map.MapContainer", ("MapPanel", null));

			// A location's King of the Hill capture zone: its trigger, its ray and its projected area.
			GameObject zone = Prefab(CaptureZonePrefab);
			SphereCollider trigger = zone.AddComponent<SphereCollider>();
			trigger.isTrigger = true;
			trigger.radius = ZoneRadius;
			GameObject ray = Child(zone, "Ray");
			ray.AddComponent<MeshRenderer>().material = new Material("ZoneRay");
			GameObject area = Child(zone, "Area");
			area.AddComponent<Projector>().material = new Material("ZoneArea");
			Built(zone, "CaptureZone", ("neutralRay", ray), ("neutralZone", area), ("zonesVisibleDistance", 100f), ("zoneToAlphaTime", 2f));
			// Its ray and area take the colour of who holds it: no one, the player's team (its allies'
			// colour), the enemy (its enemies'), or the colour of the zone to be opened next.
			foreach (var (field, color) in new[] { ("neutralColor", Color.white), ("friendColor", FriendColor), ("foeColor", EnemyColor), ("nextColor", Color.yellow) })
				SetPath(zone.GetComponent<CaptureZone>(), field, color);

			// The multi-kill banner the match context puts up, with its sound of a streak.
			Build("UI/InfoElements/MultiKill", "GameUI.MultiKillView", ("_clips", new[] { new AudioClip() }));
			// The picture shown while the battle loads.
			GameObject battleBg = Prefab("UI/battlebg");
			GameObject backImage = Child(battleBg, "BackImage");
			backImage.AddComponent<MeshRenderer>().sharedMaterial = new Material("BattleBg");
			Set(battleBg.AddComponent<BattleBgShower>(), "_backImage", backImage.GetComponent<MeshRenderer>());
			RegisterAbilities();
			RegisterHud();
			RegisterMatches();
			RegisterViews();
			RegisterMechs();
			RegisterWeaponKinds();
		}

		/// <summary>The hangar slots a garage has: the battle's spawn panel holds an element for each.</summary>
		public const int HangarSlots = 2;

		/// <summary>How far (screen units) the HUD's move stick is pushed at full speed.</summary>
		public const float StickRadius = 100;

		// A mech: a body the engine moves, hits and animates, its damage, its turret (aiming at
		// its target, with two weapon mount points) and the mech with its motion and target
		// settings, disabled: the match that places it in its team starts it, the engine does not.
		private static GameObject MechPrefab(string path)
		{
			GameObject mech = Prefab(path);
			mech.AddComponent<Rigidbody>();
			CapsuleCollider body = mech.AddComponent<CapsuleCollider>();
			body.center = new Vector3(0, 2, 0);
			body.height = 4;
			body.radius = 1.5f;
			mech.AddComponent<Animator>();
			Built(mech, "Game.Damage.DamageController", ("_secureMaxHp", new Game.Secure.SecureFloat(100)));
			Built(mech, "Game.Damage.Hitable", ("_damageController", mech));
			GameObject torso = Child(mech, "Torso");
			torso.transform.localPosition = new Vector3(0, 2, 0);
			Component turret = Built(torso, "Game.Weapon.Turret", ("_maxTargetDistance", 100f), ("_horizRotationSpeed", 180f), ("_vertRotationSpeed", 180f));
			Built(mech, "MechPorts", ("ports", new MechEquipmentSlotCollection.Config { slots = new[] { Mount(torso, -1), Mount(torso, 1) } }));
			((Behaviour)Built(mech, "Mech", ("_aimPointHeight", 2f), ("_aimingControllerComponent", turret),
				("animControllerConfig.velocityDamping", 5f), ("animJumpingConfig.jumpVertImpulse", 12f), ("animJumpingConfig.jumpHorizImpulse", 4f),
				("mechDynamicsConfig.sqVertVelocityTreshold", 0.01f), ("mechDynamicsConfig.groundTestDistance", 50f), ("mechDynamicsConfig.maxDistanceToGround", 0.5f),
				("mechDynamicsConfig.minLandingVertVelocity", -1f), ("mechDynamicsConfig.minLandingDistance", 1f),
				("targetControllerConfig.targetDetectionHorizontalAngle", 30f), ("targetControllerConfig.targetDetectionVerticalAngle", 30f),
				("targetControllerConfig.maxDetectDistance", 100f), ("targetControllerConfig.targetLockTime", 1f), ("targetControllerConfig.maxTargetLockDistance", 50f),
				("targetControllerConfig.isTargetLockingEnabledByDefault", true),
				("targetControllerConfig.originTransform", null))).enabled = false;
			return mech;
		}

		// A weapon mount point of a mech, on the given side of its torso.
		private static MechEquipmentSlotCollection.Slot Mount(GameObject torso, int side)
		{
			GameObject point = Child(torso, side < 0 ? "MountLeft" : "MountRight");
			point.transform.localPosition = new Vector3(side, 0, 0);
			return new MechEquipmentSlotCollection.Slot { mountPoint = point.transform };
		}

		// A bot: a mech with two weapons, driven by its bot controller, whose behaviour at the match
		// start is to aim and shoot at the nearest enemy and which ignores every other event.
		private static void BotPrefab(string name)
		{
			GameObject bot = MechPrefab("Bots/" + name);
			var weapons = new[] { new BotMechController.EquipmentCfg { equipmentId = "gun" }, new BotMechController.EquipmentCfg { equipmentId = "rocket" } };
			Built(bot, "BotMechController", ("nickName", name), ("equipments", weapons),
				("debugServerProperties.playerId", "bot-" + name), ("debugServerProperties.mechId", "bot-mech-" + name));
			var behaviours = (BotBehavioursController)Built(bot, "BotBehavioursController");
			foreach (var f in typeof(BotBehavioursController).GetFields())
				if (f.FieldType == typeof(BotBehavioursController.BotBehaviours))
					f.SetValue(behaviours, BotBehavioursController.BotBehaviours.IgnoreThisEvent);
			behaviours.onMatchStartedBehaviour = BotBehavioursController.BotBehaviours.ShootNearestEnemy;
		}

		// A weapon of the equipment id: the equipment (its own root, the weapon its component), the
		// weapon of the kind with four shots a second of one damage (a mech of 100 lasts 25 s under
		// one) from a store of thirty that reloads in half a second, reaching 100 m, and its
		// configurator naming it.
		private static GameObject Weapon(string id, string kind, params (string Field, object Value)[] values)
		{
			GameObject go = Prefab("Equipment/" + id);
			Component weapon = Built(go, kind, new (string, object)[] { ("_shotInterval", 0.25f), ("_ammoConsumptionPerShot", 1f), ("_ammoCapacity", 30f),
				("_reloadInterval", 0.5f), ("_reloadAmmoPerInterval", 30f), ("_isReloadLockShooting", true), ("_maxRange", 100f), ("_damage", 1f) }.Concat(values).ToArray());
			Equipment(go, weapon);
			return go;
		}

		// A location: its battle camera and what it spectates, its gameplay controller (which loads
		// the battle UI), a base for each team, the second to the east of the first, each with a
		// spawn point for a team's second member ahead of it, all facing the other team (spawn
		// points for the matches of the mask; a team deathmatch's a set for each team), and a King
		// of the Hill capture zone between the bases.
		private static void BuildLocation(MatchType matchTypes)
		{
			GameObject level = Inactive("Level");
			var points = new Transform[4];
			for (int i = 0; i < points.Length; i++)
			{
				int team = i % 2;
				points[i] = Child(level, (i < 2 ? "Base" : "Front") + team).transform;
				points[i].position = new Vector3(BaseDistance * team + (i < 2 ? 0 : team == 0 ? FrontDistance : -FrontDistance), 0, 0);
				points[i].rotation = Quaternion.Euler(0, team == 0 ? 90 : -90, 0);
				points[i].gameObject.layer = LayerMask.NameToLayer("Team" + team);
			}
			GameObject camera = Child(level, "BattleCamera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			Built(camera, "Game.Camera.ThirdPersonCameraController");
			camera.AddComponent<SpectatorController>();
			Built(level, "Game.Core.GameplayController");
			Built(level, "Game.Match.SpawnPoints", ("_matchTypeMask", matchTypes), ("_spawnPointSets", new[] { new SpawnPointSet { spawnPoints = points } }));
			for (int team = 0; team < 2; team++)
				Built(Child(level, "TDMSpawnPoints" + team), "Game.Match.TDMSpawnPoints", ("_matchTypeMask", MatchType.TDM), ("_teamId", (TeamId)team),
					("_spawnPointSets", new[] { new SpawnPointSet { spawnPoints = new[] { points[team], points[team + 2] } } }));

			var captureZone = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(CaptureZonePrefab), ZonePosition, Quaternion.identity, level.transform).GetComponent<CaptureZone>();
			captureZone.gameObject.SetActive(false);
			Built(level, "CaptureZones", ("_matchTypeMask", MatchType.BotKOH | MatchType.KOH | MatchType.KingOfTheHill),
				("_captureZoneSets", new[] { new CaptureZones.CaptureZoneSet { captureZones = new[] { captureZone } } }));
			MapCorners(level);
			if (matchTypes != MatchType.BotKOH)
				MapZones(level);
			level.SetActive(true);
		}

		// A weapon button's colours: its icon dimmed while none of its weapons can shoot, its number
		// (a keyboard's) bright while the button is among those fired together, dim while not.
		private static readonly (string, object)[] WeaponButtonColors = { ("_disabledIconColor", DisabledIcon),
			("_statusIndicator.selectedTextColor", Color.white), ("_statusIndicator.deselectedTextColor", Color.gray) };

		// The fire-all button's: its icon dimmed as a weapon button's; it has no number, its key is
		// the hint of the mouse's button its controller gives it.
		private static readonly (string, object)[] FireAllButtonColors = { WeaponButtonColors[0], ("_statusIndicator", null) };
	}
}
