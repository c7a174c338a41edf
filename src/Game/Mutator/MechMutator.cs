/*
 * Changes a mech's maximum health, turret turn speed and movement speed by the absolute and
 * relative amounts set in the inspector. On Start it finds the Mech above it and that mech's
 * MutatorsController, and only if the controller's actor is that mech and not destructed does it
 * inject the controller and build its mutators before base.Start applies them. Each stat gets a
 * Mutator made of an apply delegate, which changes the live value and returns a float, and a
 * revert delegate, which takes a float and undoes the change. A stat whose two fields are both
 * zero gets no mutator at all.
 */
using Game.Common;
using Game.Damage;
using Game.Weapon;
using Game.Actor;

using UnityEngine;

namespace Game.Mutator {
    public class MechMutator : BaseMutatorComponent {

        public int healthMutatorAbs;
        public int healthMutator;

        public int speedMutatorAbs;
        public int speedMutator;

        public int towerSpeedMutatorAbs;
        public int towerSpeedMutator;

        private IMotion _motion;
        private Mech _mech;
        private DamageController _damageController;
        private Turret _turret;

        protected override void Start()
        {
            if (_mutatorsController == null) {
                Mech mech = GetComponentInParent<Mech>();
                if (mech != null) {
                    MutatorsController mutatorsController = Iface.FindIfaceInChildren<MutatorsController>(mech.gameObject);
                    if (mutatorsController != null) {
                        // Guards against attaching to another actor's controller or to an actor
                        // that is already destroyed.
                        if (mech.Equals(mutatorsController.actor) && mutatorsController.actor.actorState != ActorState.Destructed) {
                            InjectController(mutatorsController);
                            InitializeMutators();
                        }
                    }
                }
            }
            // Runs after InitializeMutators so that activation hands the controller a filled
            // mutator list.
            base.Start();
        }

        public override void InitializeMutators()
        {
            if (_mutatorsController == null)
                return;
            IActor actor = _mutatorsController.actor;
            if (actor == null)
                return;
            if (healthMutator != 0 || healthMutatorAbs != 0) {
                _damageController = Iface.FindIface<DamageController>(actor);
                if (_damageController != null) {
                    Mutator mutator = new Mutator(GenerateHealthModifier(_damageController), GenerateRevertMechHealthModifier(_damageController));
                    _mutators.Add(mutator);
                }
            }
            if (towerSpeedMutator != 0 || towerSpeedMutatorAbs != 0) {
                // The cast yields null when the aiming controller is not a Turret, and then no
                // turret mutator is added.
                _turret = Iface.FindIface<Game.Weapon.IAimingController>(actor) as Turret;
                if (_turret != null) {
                    Mutator mutator = new Mutator(GenerateTurretSpeedModifier(_turret), GenerateRevertTurretSpeedModifier(_turret));
                    _mutators.Add(mutator);
                }
            }
            if (speedMutator != 0 || speedMutatorAbs != 0) {
                _motion = Iface.FindIface<IMotion>(actor);
                _mech = Iface.FindIface<Mech>(actor);
                // Both are needed: the speed factor is read from the Mech's averageSpeed but
                // applied to the IMotion speedScale.
                if (_motion != null && _mech != null) {
                    Mutator mutator = new Mutator(GenerateMechSpeedModifier(_motion, _mech), GenerateRevertMechSpeedModifier(_motion));
                    _mutators.Add(mutator);
                }
            }
        }

        private ModifyValueReturnDeltaDelegate GenerateTurretSpeedModifier(Turret _turret)
        {
            ModifyValueReturnDeltaDelegate res = delegate {
                // The result equals newSpeed after clamping to 0.001..10, which keeps the speed
                // positive and capped. Example: speed 5 and a computed 12 give factor 2.4, 12 is
                // clamped to 10, the speed becomes 10 and the returned delta is 5.
                float newSpeed = UtilsMutator.CalculateMutator(towerSpeedMutatorAbs + _turret.horizRotationSpeed, towerSpeedMutator);
                float factor = newSpeed / _turret.horizRotationSpeed;
                float maxAllowableChange = _turret.horizRotationSpeed * factor;
                maxAllowableChange = Mathf.Clamp(maxAllowableChange, 0.001f, 10);
                float modificationDelta = maxAllowableChange - _turret.horizRotationSpeed;
                _turret.horizRotationSpeed = maxAllowableChange;
                return modificationDelta;
            };
            return res;
        }


        private ModifyValueDelegate GenerateRevertTurretSpeedModifier(Turret _turret)
        {
            if (_turret == null)
                return delegate { };
            // Subtracting the delta the apply step produced restores the earlier speed: 10 minus 5
            // gives 5 again.
            ModifyValueDelegate res = delegate(float modificationDelta) { _turret.horizRotationSpeed -= modificationDelta; };
            return res;
        }


        private ModifyValueReturnDeltaDelegate GenerateHealthModifier(IDamageController damageController)
        {
            if (damageController == null)
                return delegate { return 0.0f; };
            ModifyValueReturnDeltaDelegate res = delegate {
                float newHealth = UtilsMutator.CalculateMutator(_damageController.maxHP + healthMutatorAbs, healthMutator);
                // The delta is additive: maxHP 100 raised to 120 returns 20, and the revert
                // subtracts 20 again.
                float modificationDelta = newHealth - damageController.maxHP;
                damageController.maxHP = newHealth;
                return modificationDelta;
            };
            return res;
        }


        private ModifyValueDelegate GenerateRevertMechHealthModifier(IDamageController damageController)
        {
            ModifyValueDelegate res = delegate(float modificationDelta) { damageController.maxHP -= modificationDelta; };
            return res;
        }


        private ModifyValueReturnDeltaDelegate GenerateMechSpeedModifier(IMotion motion, Mech mech)
        {
            if (motion == null || mech == null)
                return delegate { return 1.0f; };
            ModifyValueReturnDeltaDelegate res = delegate {
                float newSpeed = UtilsMutator.CalculateMutator(speedMutatorAbs + mech.averageSpeed, speedMutator);
                // The change is a ratio applied multiplicatively: averageSpeed 10 mutated to 12
                // gives 1.2, so speedScale 1 becomes 1.2, and other scalings already on speedScale
                // are kept.
                float speedFactor = newSpeed / mech.averageSpeed;
                motion.speedScale *= speedFactor;
                return speedFactor;
            };
            return res;
        }


        private ModifyValueDelegate GenerateRevertMechSpeedModifier(IMotion motion)
        {
            // Dividing by the factor that was multiplied in undoes only this mutator's share: 1.2
            // divided by 1.2 returns to 1.
            ModifyValueDelegate res = delegate (float modificationSpeedFactor) { motion.speedScale /= modificationSpeedFactor; };
            return res;
        }
    }
}
