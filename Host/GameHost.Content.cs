// The engine content the code loads beyond the bootstrap objects: the resource provider assets of
// ResourcesInit, universal popups and reward popup, the battle location scenes, and the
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

		// The universal popup (UniversalPopup.Create), and the popups built on it that have no
		// parts of their own (the error, clan gift and upgrade skip popups): a blank window with its
		// close button, caption, text and row of buttons (in a column, which sizes the row), and the
		// behaviour prefab of each kind of dialog; and the buttons a row loads for a popup's buttons.
		private static void RegisterPopups()
		{
			var behaviours = new GameUI.DialogBehaviour[]
			{
				Behaviour<GameUI.DialogBehaviour>("DialogBehaviour", true),
				Behaviour<GameUI.DialogBehaviour>("UnclickableBgBehaviour", false),
				Behaviour<GameUI.SystemPopup>("SystemPopupBehaviour", false),
				Behaviour<GameUI.InfoPopup>("InfoPopupBehaviour", true),
			};
			UniversalPopup<GameUI.UniversalPopup>("UI/Popups/UniversalPopup", behaviours);
			UniversalPopup<GameUI.ErrorPopup>("UI/Popups/ErrorPopup", behaviours);
			UniversalPopup<GameUI.ClanGiftPopup>("UI/Popups/ClanGiftPopup", behaviours);
			UniversalPopup<GameUI.FastSkipUpgradePopup>("UI/Popups/FastSkipUpgradePopup", behaviours);

			PopupButton(GameUI.ButtonForPopupParameters.DefaultPopupButtonPrefab);
			PopupButton("UI/Popups/ButtonForPopupGreen");
			RewardPopup();
		}

		// The reward popup (GenericRewardPopup.Create): a blank window, its animator, rarity glow,
		// blockers and particle root; its linked confirm and collect buttons, shard progress (with
		// its info button) and reward view (icon, info button, shard icons and currency row); and a
		// blank effect for each type of reward the reward view shows. The currency icon sizes it
		// reads come from the currency ranges asset, which lists none.
		private static void RewardPopup()
		{
			var ranges = ScriptableObject.CreateInstance<Definitions.CurrencyIconRangesDefinition>();
			Set(ranges, "_currencies", new System.Collections.Generic.List<Definitions.CurrencyRangeDefinition>());
			Resources.Register("Definitions/CurrencyIconRangesDefinition", ranges);

			GameObject popup = Prefab(GameUI.GenericRewardPopup.GachaPrefabPath);
			popup.AddComponent<RectTransform>();
			var reward = Deserialized(popup.AddComponent<GameUI.GenericRewardPopup>());
			Set(reward, "_anim", popup.AddComponent<Animator>());
			GameObject glow = Child(popup, "Glow");
			glow.AddComponent<UnityEngine.UI.Image>();
			Set(reward, "_glowImage", Deserialized(glow.AddComponent<WWR.UI.Components.TintSwitcher>()));
			Set(reward, "_backBlocker", Child(popup, "BackBlocker"));
			Set(reward, "_renewGacha", Child(popup, "RenewGacha"));
			Set(reward, "_particleRoot", Child(popup, "ParticleRoot").transform);

			GameObject confirm = Child(popup, "#confirmButton");
			confirm.AddComponent<UnityEngine.UI.Button>();
			Child(confirm, "#label").AddComponent<UnityEngine.UI.Text>();
			Child(popup, "#collectShardButton").AddComponent<UnityEngine.UI.Button>();
			Child(Child(popup, "#shardsProgress"), "#helpButton").AddComponent<UnityEngine.UI.Button>();

			GameObject view = Child(popup, "#reward");
			Icon(Child(view, "#icon"));
			Child(view, "#helpButton").AddComponent<UnityEngine.UI.Button>();
			Child(view, "#shard-icon").AddComponent<UnityEngine.UI.Image>();
			Child(view, "#shard-icon-mini");
			GameObject currency = Child(view, "#currencyReward");
			Icon(Child(currency, "#icon"));
			Child(currency, "#value").AddComponent<UnityEngine.UI.Text>();

			GameObject effect = Child(_prefabs, "RewardEffect");
			var effects = new System.Collections.Generic.List<GameUI.GenericRewardPopup.EffectEntity>();
			foreach (string type in new[] { "CURRENCY", "EQUIP", "MECH", "PREMIUM", "SHARD", "BUFF" })
				effects.Add(new GameUI.GenericRewardPopup.EffectEntity { Id = type, Effect = effect });
			Set(reward, "_effects", effects);
		}

		// An icon changed by id: its picture and its (empty) list of icons.
		private static void Icon(GameObject icon)
		{
			icon.AddComponent<UnityEngine.UI.Image>();
			Deserialized(icon.AddComponent<ChangeIconById>());
		}

		private static void UniversalPopup<T>(string path, GameUI.DialogBehaviour[] behaviours) where T : GameUI.UniversalPopup
		{
			GameObject popup = Prefab(path);
			var universal = Deserialized(popup.AddComponent<T>());
			Set(universal, "_hideButton", Child(popup, "HideButton"));
			Set(universal, "_captionText", Child(popup, "Caption").AddComponent<UnityEngine.UI.Text>());
			Set(universal, "_infoText", Child(popup, "Info").AddComponent<UnityEngine.UI.Text>());
			GameObject column = Child(popup, "Content");
			column.AddComponent<RectTransform>();
			column.AddComponent<UnityEngine.UI.VerticalLayoutGroup>().padding = new RectOffset();
			GameObject row = Child(column, "Buttons");
			row.AddComponent<RectTransform>();
			universal.ButtonsContainer = row.AddComponent<GameUI.HorizontalButtonsForPopup>();
			universal.BaseBehaviourPrefab = behaviours[0];
			universal._dialogPopupBehaviour = behaviours[0];
			universal._dialogWithoutResourcesBehaviour = behaviours[0];
			universal._dialogWithUnclickableBgPopupBehaviour = behaviours[1];
			universal._interruptDialogsBehaviour = behaviours[1];
			universal._systemPopupBehaviour = behaviours[2];
			universal._infoPopupBehaviour = behaviours[3];
		}

		// A popup's button: its face (a button coloured by its decision), its label and its price.
		private static void PopupButton(string path)
		{
			GameObject button = Prefab(path);
			button.AddComponent<RectTransform>();
			button.AddComponent<UnityEngine.UI.LayoutElement>();
			var forPopup = Deserialized(button.AddComponent<GameUI.ButtonForPopup>());
			GameObject face = Child(button, "Button");
			face.AddComponent<RectTransform>();
			face.AddComponent<UnityEngine.UI.Button>().image = face.AddComponent<UnityEngine.UI.Image>();
			Set(forPopup, "_button", Deserialized(face.AddComponent<ChangeIconById>()));
			GameObject label = Child(face, "Text");
			Set(Deserialized(label.AddComponent<GameUI.TimerUpgrade>()), "_label", label.AddComponent<UnityEngine.UI.Text>());
			Set(forPopup, "_text", label.GetComponent<GameUI.TimerUpgrade>());
			GameObject price = Child(face, "Price");
			Set(forPopup, "_pricePanel", price);
			GameObject icon = Child(price, "Icon");
			icon.AddComponent<UnityEngine.UI.Image>();
			Set(forPopup, "_priceImage", Deserialized(icon.AddComponent<ChangeIconById>()));
			Set(forPopup, "_priceText", Child(price, "Amount").AddComponent<UnityEngine.UI.Text>());
		}

		// A dialog's behaviour prefab, instantiated by the window it serves.
		private static T Behaviour<T>(string name, bool hideOnBackgroundClick) where T : GameUI.DialogBehaviour
		{
			GameObject go = Child(_prefabs, name);
			var behaviour = Deserialized(go.AddComponent<T>());
			behaviour.HideOnBGClick = hideOnBackgroundClick;
			return behaviour;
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
