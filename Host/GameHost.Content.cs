// The engine content the code loads beyond the bootstrap objects: the universal popups and the
// reward popup (the screens': GameHost.Content.Screens.cs; the battle's: GameHost.Content.Battle.cs). There is no art: each is a blank placeholder holding the components the code
// fetches from it, with the serialized values the code implies (empty, never null, where the
// engine deserializes a string, an array or a serializable class).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public sealed partial class GameHost
	{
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
