// The mechs' configuration and the parts through which their abilities act (DESIGN.md "Engine
// content"), made by the one builder (GameHost.Content.Builder.cs): each mech type's configurator
// under Mechs/Configs/ (the config provider lists it; the factory makes the mech through it, which
// gives the mech its values), the common components each mech clones into itself (the mutators'
// controller, through which an ability's mutators change the mech), the ability mechs' medkit, and
// the mechs whose customizable abilities chain states whose components act: the jump's force, the
// heal in its sphere, the jammer's stealth, the swap of the weapon groups and the rush on its
// charges. The table holds only what the code cannot tell: the values a job needs and the parts
// that fields share.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public sealed partial class GameHost
	{
		private const string Components = "Game.Abilities.Components.";
		private const string Forces = Components + "PhysicsComponents.ForceAdders.";

		// The equipment ids the providers list: the weapons and the medkit, a heal gun of a short
		// range whose emitter unfolds while it heals.
		private static string[] Equipments
		{
			get { return Weapons.Append("medkit").ToArray(); }
		}

		private static void RegisterMechs()
		{
			GameObject medkit = Weapon("medkit", "Game.Weapon.ParticleGun", ("_weaponDamageType", global::Game.Weapon.WeaponDamageType.Heal), ("_damage", 20f), ("_maxRange", 10f));
			GameObject emitter = Child(medkit, "Emitter");
			emitter.SetActive(false);
			Built(medkit, "AnimatedEquipment", ("_gameObjects", new[] { emitter }));

			// The jump: pushed up off the ground (its root motion off, so that the push stays); a
			// click in the air stops the rise; ready again a while after it lands.
			SetPath(Customizable("leaper", ("Ready", ""), ("Jump", ""), ("Hover", ""), ("Cooldown", "WithTimer")), "_states", new[] { State("AbilityStateWaitForClick", "Ready"),
				State("AbilityStateWaitForClickOrGrounded", "Jump", ("_timeGuard", 1f), ("_stateIndexIfClicked", 2), ("_stateIndexIfGrounded", 3),
					("_components", new[] { new Part(Components + "JumpComponent"), new Part(Components + "ApplyRootMotionComponent"),
						new Part(Forces + "ForceAdderComponent", ("_forceMode", ForceMode.VelocityChange),
							("_forceVectorSuppliers", new[] { new Part(Forces + "SimpleForceVectorSupplier", ("_forceVector", Vector3.up * 10)) })) })),
				State("AbilityStateWaitForGrounded", "Hover", ("_components", new[] { new Part(Components + "StopMovingUpComponent") })),
				Cooldown() });

			// The heal: a pulse healing each ally in the range of the medkit of slot 0 by its
			// damage, and the mech itself again every half second while it lasts, the medkit's
			// emitter unfolded; the mech's destruction heals the allies around once more.
			Func<string, Part> allies = component => new Part(Components + "Health." + component,
				("_targetSelector", new Part(Components + "Health.SphereTargetSelector", ("_healthAffector._damageSlotIndex", 0))));
			SetPath(Customizable("medic", ("Ready", ""), ("Heal", "WithDuration"), ("Cooldown", "WithTimer")), "_states", new[] { State("AbilityStateWaitForClick", "Ready", ("_components", new[] { allies("OnDestructionHealthAffectorComponent") })),
				State("AbilityStateWithDuration", "Heal", ("_duration", 1f), ("_components", new[] { allies("HealthAffectorComponent"),
					new Part(Components + "Health.PeriodicHealthAffectorComponent", ("_period", 0.5f),
						("_targetSelector", new Part(Components + "Health.SelfTargetSelector", ("_healthAffector._damageSlotIndex", 0)))),
					new Part(Components + "AnimatedEquipmentComponent", ("_equipmentSlotIndex", new[] { 0 })) })),
				Cooldown() });

			// The jammer: hidden, under the jammer's status effect, until its timer or a click ends
			// it; its cloak shows to its own team, and its body hides from the other players.
			Component stalker = Customizable("stalker", ("Ready", ""), ("Stealth", "WithTimer"), ("Cooldown", "WithDuration"));
			GameObject body = Child(stalker.gameObject, "Body");
			GameObject cloak = Child(stalker.gameObject, "Cloak");
			cloak.SetActive(false);
			SetPath(stalker, "_states", new[] { State("AbilityStateWaitForClick", "Ready"),
				State("AbilityStateWithTimerOrClick", "Stealth", ("_forceNew", true), ("_stateIndexByClick", 2), ("_stateIndexByTimer", 2), ("_components", new[] {
					new Part(Components + "JammerComponent"), new Part(Components + "StatusEffectComponent", ("_statusEffectType", global::Game.StatusEffects.StatusEffectsEnum.Jammer)),
					new Part(Components + "EnableDisableComponentWithTeamCondition", ("_mode", Mode<Game.Abilities.Components.EnableDisableComponentWithTeamCondition>("PlayerInMyTeam")), ("_gameObjects", new[] { cloak })),
					new Part(Components + "EnableDisableWithRoleConditionComponent", ("_mode", Mode<Game.Abilities.Components.EnableDisableWithRoleConditionComponent>("OthersOnly")),
						("_disableOnActivate", true), ("_gameObjects", new[] { body })) })),
				State("AbilityStateWithDuration", "Cooldown", ("_duration", 1f)) });

			// The swap: the weapon of slot 0 shoots while the one of slot 1 is held; a click swaps
			// them (the one that comes up reloaded), and a while later, or at the next click, they
			// swap back.
			Component switcher = Customizable("switcher", ("Group0", ""), ("Group1", ""));
			Type group = typeof(Game.Abilities.Components.Swap.SwappedGroupsController).GetNestedType("Group", BindingFlags.NonPublic);
			Array groups = Array.CreateInstance(group, 2);
			for (int i = 0; i < groups.Length; i++)
				groups.SetValue(Serialized(group, ("SlotIndeces", new[] { i })), i);
			Component swaps = Built(Child(switcher.gameObject, "Groups"), Components + "Swap.SwappedGroupsController", ("_groups", groups));
			Func<int, Part[]> swapTo = index => new[] { new Part(Components + "Swap.SwapComponent", ("_swappedGroupsController", swaps), ("_activeGroupIndex", index)),
				new Part(Components + "ForceReloadComponent", ("_shootingSlotCollectionManager", ValueAt(swaps, "_shootingSlotCollectionManager")), ("_slotIndeces", new[] { index })) };
			SetPath(switcher, "_states", new[] { State("AbilityStateWaitForClick", "Group0", ("_components", swapTo(0))),
				State("AbilityStateAdditionWait", "Group1", ("_duration", 1.5f), ("_components", swapTo(1))) });

			// The rush: each takes one of two charges, which come back one a second only once both
			// are used; while it lasts a force pushes the mech on where it moves (its root motion
			// off), heavier, hitting harder and aiming lower.
			Component rusher = Customizable("rusher", ("Ready", ""), ("Rush", "WithDuration"), ("Cooldown", "WithCooldownAndCharges"));
			SetPath(rusher, "_chargeContainer", new Part("Game.Abilities.States.Charges.ChargeContainerWithRegenerationThreshold",
				("_charges", 2), ("_maxCharges", 2), ("_regenerationPeriod", 1f)));
			SetPath(rusher, "_states", new[] { State("Charges.AbilityStateWaitForClickWithCharges", "Ready"),
				State("AbilityStateWithDuration", "Rush", ("_duration", 1f), ("_components", new[] { new Part(Components + "ApplyRootMotionComponent"),
					new Part(Forces + "ContinuousForceAdderComponent", ("_forceMode", ForceMode.VelocityChange),
						("_forceVectorSuppliers", new[] { new Part(Forces + "MotionDirectionForceVectorSupplier", ("_multiplier", 10f)) })),
					new Part(Components + "MassModifier", ("_modifier", 2f)), new Part(Components + "OutgoingDamageModComponent", ("_outgoingDamageMod", 0.5f)),
					new Part(Components + "AimHeightModifier", ("_modifier", -0.5f)) })),
				State("Charges.AbilityStateWithCooldownAndCharges", "Cooldown", ("_cooldown", 0.5f)) });
			// Its control watches the charges: their count and the time to the next one.
			SetPath(Resources.Load<GameObject>("UI/Abilities/rusher").GetComponent<GameUI.Gameplay.Abilities.AbilityCustomizableController>(), "_continuousWatchersController._abilityContinouosWatchers",
				new[] { ChargesWatcher() });

			// Each mech type's configurator names the mech's prefab and gives it its hit points and
			// its speed shown in the menu; each mech clones the common components into itself.
			GameObject common = Prefab("Mechs/Common");
			Built(common, "Game.Mutator.MutatorsController");
			foreach (string type in MechTypes)
			{
				Build("Mechs/Configs/" + type, "Game.MechConfigurator", ("gamePrefab", "Mechs/" + type), ("mechName", type),
					("maxHp", new Game.Secure.SecureFloat(100)), ("averageSpeed", 5f));
				Built(Resources.Load<GameObject>("Mechs/" + type), "Game.MechCommonComponents", ("_components", new[] { new Game.MechCommonComponents.Config { prefab = common } }));
			}
			NameAbilities();
		}

		// Each mech type's configurator names its mech's ability and the ability's icon, which the
		// menu's mech info shows, as the ability names them (none where the ability names none).
		private static void NameAbilities()
		{
			foreach (string type in MechTypes)
			{
				var mech = Resources.Load<GameObject>("Mechs/" + type).GetComponent<Mech>();
				Component config = Loaded<global::Game.MechConfigurator>("Mechs/Configs/" + type);
				SetPath(config, "abilityName", mech.GetAbilityName());
				SetPath(config, "abilityIcon", mech.GetAbilityIcon());
			}
		}

		/// <summary>
		/// The lottery's reward widgets (the lottery list's and its start popup's) picture each ability
		/// icon the mechs' configurators name, once the screens and the mechs are built.
		/// </summary>
		private static void LotteryAbilityIcons()
		{
			var icons = MechTypes.Select(type => Loaded<global::Game.MechConfigurator>("Mechs/Configs/" + type).abilityIcon).Where(icon => icon.Length > 0).Distinct()
				.Select(icon => new ChangeIconById.IconById { id = icon, icon = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) }).ToArray();
			Part map = new Part("MVCS.View.Gacha.Lottery.Widgets.IconMap", ("_storage", icons));
			SetPath(Loaded<MVCS.View.Gacha.List.LotteryListView>("UI/Screens/LotteryList"), "#setWidget#scrollView#ability#icon", map);
			SetPath(Loaded<MVCS.View.Gacha.LotteryStartPopup.LotteryStartPopup>("UI/Popups/Gacha/LotteryStartPopup"), "#setWidget#scrollView#ability#icon", map);
		}

		// A mech of the type carrying a customizable ability with a timer of a second, and its
		// control with the panels of its states given (StatePanels).
		private static Component Customizable(string type, params (string Id, string Kind)[] panels)
		{
			StatePanels(Build("UI/Abilities/" + type, "GameUI.Gameplay.Abilities.AbilityCustomizableController"), panels);
			return Ability(type, "Game.Abilities.NetworkAbilityCustomizable", null, ("_timer", new Part("Game.Utils.Timers.RealTimeTimer", ("_time", 1f))));
		}

		// An ability state of the class (under Game.Abilities.States) with its id and values.
		private static Part State(string className, string id, params (string Field, object Value)[] values)
		{
			return new Part("Game.Abilities.States." + className, values.Prepend(("_id", id)).ToArray());
		}

		// The state that waits for the ability's timer, started anew.
		private static Part Cooldown()
		{
			return State("AbilityStateWithTimer", "Cooldown", ("_forceNew", true));
		}

		// A value of the class's own private Mode.
		private static object Mode<T>(string name)
		{
			return Enum.Parse(typeof(T).GetNestedType("Mode", BindingFlags.NonPublic), name);
		}
	}
}
