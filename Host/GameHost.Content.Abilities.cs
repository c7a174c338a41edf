// The mechs' abilities and the battle tutorial (DESIGN.md "Engine content"), made by the one
// builder (GameHost.Content.Builder.cs): a mech type for each ability the code has, carrying it on
// its root (one a mech: the mech names one ability as its own, and every ability on a mech's view
// takes the same RemoteExecuteActorEvent RPC), each ability's control under UI/Abilities/ (the
// ability's UIPrefabPath, the mech type), the HUD's ability controller that places them, and the
// tutorial the location's gameplay controller shows a player who still needs it. The table holds
// only what the code cannot tell: the values an ability needs (durations, cooldowns, charges, the
// slots it works on, its states) and the editor's links of the controls' buttons.
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
	public sealed partial class GameHost
	{
		/// <summary>The mech types carrying an ability, in the order of the abilities below, then of the customizable ones of GameHost.Content.Mechs.cs.</summary>
		public static readonly string[] AbilityMechs = { "jumper", "rhino", "bastion", "jammer", "carnage", "swapper", "charger", "shield", "dash", "glide", "leaper", "medic", "stalker", "switcher", "rusher" };

		// The mech types the providers list: the placeholder mech and the ability mechs.
		private static string[] MechTypes
		{
			get { return AbilityMechs.Append(ChargesMech).Prepend(MechType).ToArray(); }
		}

		private static void RegisterAbilities()
		{
			Ability("jumper", "Game.Abilities.JumpAbility", View, ("_duration", 1f), ("_activateCooldown", 2f));
			// The rush's shield is the equipment of slot 0; the weapon of slot 1 is locked while it lasts.
			Ability("rhino", "Game.Abilities.RhinoRushAbility", View, ("_equipmentSlotIndex", new[] { 0 }), ("_blockWeaponSlotIndexes", new[] { 1 }));
			// The siege also makes the mech half as tough again, through its mutator (off until the siege is on).
			Ability("bastion", "Game.Abilities.BastionSiegeAbility", View, ("_massModifier", 3f),
				("mutatorComponents", new[] { new Part("Game.Mutator.MechMutator", ("healthMutator", 50), ("enabled", false)) }));
			Ability("jammer", "Game.Abilities.JammerAbility", View, ("_duration", 1f), ("_activateCooldown", 2f));
			// The wings show while the ability is on, glowing with its charge.
			Component carnage = Ability("carnage", "Game.Abilities.CarnageWingsAbility", View, ("_duration", 1f), ("_activateCooldown", 2f));
			GameObject wings = Child(carnage.gameObject, "Wings");
			wings.AddComponent<MeshRenderer>().material = new Material("Wings");
			wings.SetActive(false);
			SetPath(carnage, "_additionalGameObjects", new[] { wings });
			SetPath(carnage, "chargeComponent._renderers", new[] { wings.GetComponent<MeshRenderer>() });
			// The swap fires the weapon of slot 0, or, while on, the one of slot 1.
			Ability("swapper", "Game.Abilities.AbilitySwapEquipment", View,
				("_group1", new[] { new Game.Abilities.AbilitySwapEquipment.SwapEquipmentInfo { slotIndex = 0 } }),
				("_group2", new[] { new Game.Abilities.AbilitySwapEquipment.SwapEquipmentInfo { slotIndex = 1 } }));
			Ability("charger", "Game.Abilities.NetworkAbilityWithCharges", new Part("AbilityViewWithCharges", ("_abilityChargeView", new Part("AbilityChargeViewWithBar"))),
				("_duration", 1f), ("_maxChargesCount", 2), ("_chargeRegenerationTime", 5f));
			// The shield: ready for a click, then on for a while (its shield shown), then cooling
			// down on the ability's timer; its control shows the panel of each state (the time left
			// on and cooling down), whose click passes on to the ability.
			Component shieldAbility = Ability("shield", "Game.Abilities.NetworkAbilityCustomizable", null);
			GameObject shield = Child(shieldAbility.gameObject, "Shield");
			shield.SetActive(false);
			SetPath(shieldAbility, "_timer", new Part("Game.Utils.Timers.RealTimeTimer", ("_time", 2f)));
			SetPath(shieldAbility, "_timerType", global::Game.Abilities.AbilityStateWithDurationType.Cooldown);
			SetPath(shieldAbility, "_states", new[]
			{
				new Part("Game.Abilities.States.AbilityStateWaitForClick", ("_id", "Ready")),
				new Part("Game.Abilities.States.AbilityStateWithDuration", ("_id", "Shield"), ("_duration", 1f),
					("_components", new[] { new Part("Game.Abilities.Components.EnableDisableComponent", ("_gameObjects", new[] { shield })) })),
				new Part("Game.Abilities.States.AbilityStateWithTimer", ("_id", "Cooldown"), ("_forceNew", true)),
			});
			StatePanels(Build("UI/Abilities/shield", "GameUI.Gameplay.Abilities.AbilityCustomizableController"), ("Ready", ""), ("Shield", "WithDuration"), ("Cooldown", "WithTimer"));
			// The dash pushes the mech along its move direction, the glide lifts it off the ground;
			// each uses a charge.
			Ability("dash", "Game.Abilities.DashAbility", new Part("AbilityViewWithCharges", ("_abilityChargeView", new Part("AbilityChargeViewWithBar"))),
				("_duration", 0.5f), ("_maxChargesCount", 2), ("_chargeRegenerationTime", 5f), ("_impulseX", 40f));
			Ability("glide", "Game.Abilities.GlideAbility", new Part("AbilityViewWithCharges", ("_abilityChargeView", new Part("AbilityChargeViewWithBar"))),
				("_duration", 0.5f), ("_maxChargesCount", 2), ("_chargeRegenerationTime", 5f), ("_offGroundForce", Serialized(typeof(global::Game.Abilities.GlideAbility)
				.GetNestedType("ForceInfo", System.Reflection.BindingFlags.NonPublic), ("UpwardForce", 10f), ("ForceMode", ForceMode.VelocityChange))));

			// The HUD's ability controller places a control where its one placeholder is, and
			// passes a drag on a control to the look pad.
			GameObject hud = (GameObject)ValueAt(Resources.Load<GameObject>("UI/GameplayUI").GetComponent<GameplayUI>(), "_hud");
			GameObject abilities = BlankChild(hud, "Abilities");
			Built(abilities, "AbilityController", ("_touchPad", hud.GetComponentInChildren<WeaponLookPad>(true)),
				("_controlTransforms", new[] { BlankChild(abilities, "Placeholder").GetComponent<RectTransform>() }));

			// The battle tutorial, with a touch device's controls and a keyboard's: a step for each
			// thing it teaches (its hint shown while it lasts), moving 5 m, turning 30 degrees and
			// shooting, and a numbered page for each.
			foreach (string[] tutorial in new[] { new[] { "UI/Tutorial", "TutorialController" }, new[] { "UI/TutorialGameroom", "TutorialControllerGameroom" } })
			{
				Component root = Build(tutorial[0], tutorial[1], ("_moveDistance", 25f), ("_rotateAngle", 30f), ("_descriptionBoard", Hidden),
					("_paginator._pagePrefab", new Part("GameUI.TutorialPageElement", ("#Number", new Part("UnityEngine.UI.Text")))));
				Type step = root.GetType().GetNestedType("TutorialStep");
				Array actions = Enum.GetValues(root.GetType().GetNestedType("TutorialAction"));
				Array steps = Array.CreateInstance(step, actions.Length);
				for (int i = 0; i < actions.Length; i++)
				{
					GameObject hint = BlankChild(root.gameObject, "Hint" + actions.GetValue(i));
					hint.SetActive(false);
					steps.SetValue(Serialized(step, ("action", actions.GetValue(i)), ("objects", new[] { hint })), i);
				}
				Set(root, "_steps", steps);
			}
		}

		// The control of an ability that has no states: its view.
		private static readonly Part View = new Part("AbilityView");

		// The colour of a control's icon (an ability's, a weapon's) while it cannot act: dimmed.
		private static Color DisabledIcon
		{
			get { return Color.gray; }
		}

		// A mech of the type with its weapons' mount points and its hangar model, carrying the
		// ability of the class with the values given, and the ability's control (the view given,
		// whose button starts it) at its UIPrefabPath, the type.
		private static Component Ability(string type, string className, Part view, params (string Field, object Value)[] values)
		{
			Build("HangarMechs/" + type, "HangarMech", ("_id", type));
			GameObject mech = MechPrefab("Mechs/" + type);
			mech.AddComponent<PhotonView>();
			Built(mech, "NetMech");
			if (view != null)
				Build("UI/Abilities/" + type, view.ClassName, view.Values.Append(("_button", new Handler("OnClick"))).Append(("_disabledIcon", DisabledIcon)).ToArray());
			return Built(mech, className, values.Concat(new (string, object)[] { ("_uiPrefabPath", type), ("_isEnabled", true) }).ToArray());
		}

		// A customizable ability's control's panel for each of its ability's states (its id and the
		// kind of the state: a state with a duration, a timer or a cooldown shows its time left on a
		// bar), whose click passes on to the ability.
		private static void StatePanels(Component control, params (string Id, string Kind)[] panels)
		{
			SetPath(control, "_idAbilityStateControllerPairs", Array.ConvertAll(panels, panel => Serialized<GameUI.Gameplay.Abilities.IdAbilityStateControllerPair>(("_id", panel.Id),
				("_abilityStateController", Built(BlankChild(control.gameObject, panel.Id), "GameUI.Gameplay.Abilities.States.AbilityUiState" + panel.Kind + "Controller",
				new (string, object)[] { ("gameObject", new Handler("OnClick")) }.Concat(panel.Kind.Length == 0 ? new (string, object)[0]
					: new (string, object)[] { ("_abilityStateWithDurationView._durationViewDelegates", Bar()) }).ToArray())))));
		}
	}
}
