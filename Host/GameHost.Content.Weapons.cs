// The weapon kinds, the energy shield and the mechs' damage parts (DESIGN.md "Engine content"), made
// by the one builder (GameHost.Content.Builder.cs): a content weapon of each kind the code has beside
// the five of GameHost.Content.Battle.cs (a stream, an arc whose damage falls with distance, a
// shocktrain, swarm and delayed rocket launchers, a magnum and a gun that fires by itself once its
// target is locked), an energy shield generator with the shield system it puts round its mech, the
// ammo and reload gauges of the HUD's weapon buttons, and on every mech its critical damage stage
// and its destruction, with the destruction manager's prefab.
// The table holds only what the code cannot tell: the values a weapon's damage needs, the parts
// fields refer to (the shield's collider, the weapon a part works on) and the crit stages.
using System.Linq;
using UnityEngine;

namespace Host
{
	public sealed partial class GameHost
	{
		/// <summary>The health (a fraction of the mech's) below which a mech takes its critical hit.</summary>
		public const float CritHealth = 0.5f;

		/// <summary>The slot whose equipment a mech's critical hit destroys.</summary>
		public const int CritSlot = 1;

		private static void RegisterWeaponKinds()
		{
			// The beams hit at once, their damage falling with the hit's distance over their
			// energy range, and a hit builds up the target's heat to the full at once.
			(string, object)[] beam = { ("_energyMaxRange", 200f), ("_accumulationRate", 1000f) };
			(string, object)[] arc = { ("_energyMeshDeactivationDelay", 0.5f), ("_segmentLength", 1f), ("_startSegmentLength", 1f), ("_endSegmentLength", 1f) };
			Weapon("stream", "Game.Weapon.ProtonStreamWeapon", beam.Append(("_deactivationDelay", 0.5f)).ToArray());
			// The arc's damage falls from the full at its mech to half 50 m away.
			Weapon("arc", "Game.Weapon.EnergyArcModed", beam.Concat(arc).Concat(new (string, object)[] { ("_damageMod._minValue", 0.5f), ("_damageMod._maxValue", 1f), ("_damageMod._maxDistance", 50f) }).ToArray());
			// The shocktrain charges up to five shots in half a second and fires them as one.
			Weapon("shocktrain", "Game.Weapon.Shocktrain.Shocktrain", beam.Concat(arc).Concat(new (string, object)[] { ("_maxCharge", 5), ("_chargeRate", 10f), ("_bounceDelay", 0.1f) }).ToArray());
			// The rockets leave at their full speed and turn to their target; the swarm's fly
			// straight on from 5 m before it, from each of its two tubes in turn, each first running
			// along its tube for a tenth of a second (4 m), through and clear of its own mech's
			// body; the delayed launcher's leave half a second after it starts a shot.
			(string, object)[] rockets = { ("_damage", 2f), ("_damageRadius", 4f), ("_numRocketsPerShot", 2), ("_projectileSpeed", 40f), ("_startSpeedMin", 40f), ("_pathCorrectionConstFactor", 10f), ("_shotInterval", 1f) };
			GameObject swarm = Prefab("Equipment/swarm");
			Component launcher = Built(Child(swarm, "Tubes"), "Game.Weapon.SwarmRocketLauncher", rockets.Concat(new (string, object)[] { ("_swarmReleaseDistanceToTarget", 5f), ("_localAccelerationTime", 0.1f),
				("_ammoConsumptionPerShot", 1f), ("_ammoCapacity", 30f), ("_reloadInterval", 0.5f), ("_reloadAmmoPerInterval", 30f), ("_maxRange", 100f) }).ToArray());
			Built(launcher.gameObject, "Game.Weapon.ShootingPositionQueue", ("_shootingOrigin", launcher.transform), ("_shootingWeaponComponent", launcher),
				("_localShootingPositions", new[] { new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 0, 0) }));
			launcher.transform.localPosition = new Vector3(0.5f, 0, 0);
			Equipment(swarm, launcher);
			Weapon("delayed", "Game.Weapon.DelayedRocketLauncher", rockets.Append(("_delayEmitParticle", 0.5f)).ToArray());
			// The magnum's damage is twice its own at its muzzle, falling to its own over tens of
			// metres; it holds two shots.
			Weapon("magnum", "Magnum", ("_projectileSpeed", 200f), ("_k1", 1f), ("_k2", 1f), ("_k3", 10f), ("_ammoCapacity", 2f));
			// The locking gun's shooting waits for its mech's target lock; locked, it fires by
			// itself in bursts of three a second apart.
			GameObject lockGun = Weapon("lock", "Game.Weapon.ParticleGun", ("_projectileSpeed", 200f));
			Component gun = lockGun.GetComponent<Game.Weapon.ParticleGun>();
			Built(lockGun, "Game.Weapon.WeaponTargetLock", ("_weaponComponent", gun));
			Built(lockGun, "Game.Weapon.WeaponBurstControllerWithLock", ("_burstLength", 3), ("_burstInterval", 1f));
			Built(lockGun, "Game.Weapon.WeaponAutoShooting", ("_weaponComponent", gun));

			// The energy shield generator puts its shield system round its mech: a sphere taking
			// the hits of five, not built up again once it has broken, wide enough that a rocket's
			// blast on it does not reach the mech's body. The generator is a part of
			// ten hit points of its own (a small sphere inside its mech's body, on its mech's
			// layer), which, destroyed, leaves its slot (with no effect shown).
			Component system = Build("Equipment/EnergyShield", "Game.Weapon.EnergyShieldSystem", ("_updateInterval", 0.5f), ("_hitVisualizationDuration", 0.5f));
			SphereCollider sphere = system.gameObject.AddComponent<SphereCollider>();
			sphere.radius = 6;
			system.gameObject.AddComponent<MeshRenderer>().material = new Material("EnergyShield");
			Hit(system.gameObject, 1, ("_isShield", true));
			SetPath(system, "_colliders", new[] { new Part("Game.Weapon.EnergyShieldCollider", ("_collider", sphere)) });
			GameObject generator = Prefab("Equipment/shield");
			generator.AddComponent<SphereCollider>().radius = 0.5f;
			Component part = Hit(generator, 10);
			Component equipment = Equipment(generator, Built(generator, "Game.Weapon.EnergyShieldSource", ("_maxHP", 5f), ("_activateHP", 5f), ("_shieldSystemPrefab", system.gameObject)),
				("_objectsToAssignActorLayer", new[] { generator }));
			// It is also the shield of a rhino's rush, the animated equipment of its ability's slot.
			Built(generator, "AnimatedEquipment");
			Built(generator, "Game.ActorTools.EquipmentDestruction", ("_damageControllerComponent", part), ("_equipmentComponent", equipment), ("_destructionEffectConfig", null));

			// The HUD's weapon buttons show their weapons' ammo left on a bar (a charge weapon's
			// charge while it charges) and, while a reload stops them, the seconds it has left.
			foreach (Component button in Resources.Load<GameObject>("UI/GameplayUI").GetComponentsInChildren<Game.UI.WeaponButton>(true))
			{
				Built(button.gameObject, "Game.Weapon.WeaponCollectionAmmoProvider", ("_weaponCollectionComponent", button), ("_valueDependentComponents", new[] { new Part("Game.UI.ImageFloatValueRange") }));
				Built(button.gameObject, "Game.Weapon.WeaponCollectionReloadingDurationProvider", ("_weaponCollectionComponent", button),
					("_valueDependentComponents", new[] { new Part("Game.UI.TextFloatValue", ("_format", "{0:0.00}")) }));
			}

			// Every mech: below half its health a certain critical hit destroys the equipment of
			// its second slot (its turret's crit names no turret), and its destruction hands it to
			// the destruction manager, which hides it and, a second later, destroys it.
			foreach (string path in MechTypes.Select(type => "Mechs/" + type).Concat(Bots.Select(bot => "Bots/" + bot)))
			{
				GameObject mech = Resources.Load<GameObject>(path);
				Built(mech, "MechCritDamageController", ("critEventsConfig", new[] { new CritEventsConfig { health = CritHealth, probability = 1, types = (int)CritType.WEAPON } }),
					("weaponSlotCritEvents", new[] { new WeaponSlotCritEvent { slotIndex = CritSlot } }), ("towerCritEvent.turret", null));
				Built(mech, "Game.AnimActor.RagdollDestruction");
			}
			Build("MechDestruction/DestructionManager", "DestructionManager", ("", new Part("GlobalDestructionConfigs", ("bakeDelay", 1f))));
		}

		// The equipment of the prefab (its id the prefab's name) holding the component, on its root
		// or a part of it, with its configurator naming and describing it and giving a weapon's range
		// (the menu shows it).
		private static Component Equipment(GameObject root, Component component, params (string Field, object Value)[] values)
		{
			Build("Equipment/Configs/" + root.name, "Game.Equipment.EquipmentConfigurator", ("gamePrefab", "Equipment/" + root.name), ("equipmentName", root.name), ("equipmentDesc", root.name + " desc"),
				("maxRange", component is global::Game.Weapon.IShootingWeapon weapon ? weapon.maxRange : 0f));
			return Built(root, "MechEquipment", values.Prepend(("_components", new[] { (MonoBehaviour)component })).Prepend(("_root", root.transform)).ToArray());
		}

		// Makes the object a part that hits damage: a damage controller of the hit points (and
		// values) given, to which its hitable hands the hits.
		private static Component Hit(GameObject go, float hp, params (string Field, object Value)[] values)
		{
			Component damage = Built(go, "Game.Damage.DamageController", values.Append(("_secureMaxHp", new Game.Secure.SecureFloat(hp))).ToArray());
			Built(go, "Game.Damage.Hitable", ("_damageController", damage));
			return damage;
		}
	}
}
