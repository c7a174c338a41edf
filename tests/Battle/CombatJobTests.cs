using System.Reflection;
using Game.Actor;
using Game.Abilities;
using Game.ActorTools;
using Game.AnimActor;
using Game.Common;
using Game.Core;
using Game.Damage;
using Game.Team;
using Game.Weapon;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    // The combat jobs of a battle, each through the real classes on the engine stand-in.
    [Collection("Engine")]
    public class CombatJobTests
    {
        // The frame loop of the actor parts, as the app context begins it.
        internal static void BeginUpdateQueue()
        {
            ApplicationContext.UpdateQueue = new UpdateQueue();
            ApplicationContext.UpdateQueue.Begin();
        }

        // A mech prefab: body, animator, turret, damage, and the part configs; parts adds more
        // before it is used. The prefab itself stays inactive.
        internal static Mech MechPrefab(string name, Vector3 position, float maxHp = 1000f, System.Action<GameObject> parts = null)
        {
            var body = new GameObject(name);
            body.SetActive(false);
            body.transform.position = position;
            body.AddComponent<Rigidbody>();
            body.AddComponent<CapsuleCollider>().height = 4f;
            body.AddComponent<Animator>();
            var damage = body.AddComponent<DamageController>();
            damage.maxHP = maxHp;
            Host.GameHost.Set(body.AddComponent<Hitable>(), "_damageController", damage);
            var torso = new GameObject("torso");
            torso.transform.SetParent(body.transform, false);
            torso.transform.localPosition = new Vector3(0f, 2f, 0f);
            var turret = torso.AddComponent<Turret>();
            Host.GameHost.Set(turret, "_maxTargetDistance", 100f);
            Host.GameHost.Set(turret, "_horizRotationSpeed", 180f);
            Host.GameHost.Set(turret, "_vertRotationSpeed", 180f);
            var mech = body.AddComponent<Mech>();
            Host.GameHost.Set(mech, "_aimPointHeight", 2f);
            Host.GameHost.Set(mech, "_aimingControllerComponent", turret);
            Host.GameHost.Set(mech, "animControllerConfig", new AnimationController.Config { velocityDamping = 5f });
            Host.GameHost.Set(mech, "animMotionConfig", new AnimMotion.Config());
            Host.GameHost.Set(mech, "animJumpingConfig", new AnimJumping.Config { jumpVertImpulse = 12f, jumpHorizImpulse = 4f });
            Host.GameHost.Set(mech, "mechDynamicsConfig", new MechDynamics.Config { sqVertVelocityTreshold = 0.01f, groundTestDistance = 50f, maxDistanceToGround = 0.5f, minLandingVertVelocity = -1f, minLandingDistance = 1f });
            Host.GameHost.Set(mech, "targetControllerConfig", new LockableTargetController.Config { targetDetectionHorizontalAngle = 30f, targetDetectionVerticalAngle = 30f, maxDetectDistance = 100f, targetLockTime = 1f, maxTargetLockDistance = 50f });
            if (parts != null)
                parts(body);
            return mech;
        }

        internal static Mech MakeFullMech(string name, Vector3 position, float maxHp = 1000f, System.Action<GameObject> parts = null)
        {
            var mech = MechPrefab(name, position, maxHp, parts);
            mech.gameObject.SetActive(true);
            return mech;
        }

        // The host's weapon of the equipment id (its prefab, as the equipment provider lists it)
        // with the serialized values given, on a mech that has joined its team, as an equipment
        // slot mounts it: on the mech, with the mech its actor.
        internal static T Equip<T>(Mech mech, string id, params (string field, object value)[] serialized) where T : Weapon
        {
            var holder = new GameObject("holder");
            holder.SetActive(false);
            var equipment = Object.Instantiate(Resources.Load<GameObject>("Equipment/" + id), holder.transform).GetComponent<Game.Equipment.Equipment>();
            var weapon = equipment.GetComponent<T>();
            foreach (var (field, value) in serialized)
                Host.GameHost.Set(weapon, field, value);
            equipment.root.SetParent(mech.transform, false);
            equipment.root.localPosition = new Vector3(0f, 1f, 0f);
            equipment.SetSlot(mech, 0);
            return weapon;
        }

        internal static void BeginBattle()
        {
            EngineLoop.Reset();
            Host.ProjectSettings.Apply();
            TeamManager.ClearTeams();
            Host.GameHost.RegisterBattleContent();
        }

        // A particle gun's serialized values: ten shots a second, one ammo a shot, reloading the
        // whole store in half a second while shooting waits, projectiles at 200 m/s.
        internal static (string, object)[] Gun(float ammo, float damage)
        {
            return new (string, object)[]
            {
                ("_shotInterval", 0.1f), ("_ammoConsumptionPerShot", 1f), ("_ammoCapacity", ammo),
                ("_reloadInterval", 0.5f), ("_reloadAmmoPerInterval", ammo), ("_isReloadLockShooting", true),
                ("_maxRange", 100f), ("_projectileSpeed", 200f), ("_numProjectilesPerShot", 1), ("_damage", damage),
            };
        }

        // Two mechs facing each other across 20 m, each in its team, started; foeParts adds to the foe.
        internal static (Mech mech, Mech foe) FaceOff()
        {
            return FaceOffWith(null);
        }

        internal static (Mech mech, Mech foe) FaceOffWith(System.Action<GameObject> foeParts)
        {
            BeginBattle();
            BeginUpdateQueue();
            var mech = MakeFullMech("mech", Vector3.zero);
            var foe = MakeFullMech("foe", new Vector3(0f, 0f, 20f), 1000f, foeParts);
            TeamManager.GetTeamWithIndex(0).Add(mech);
            TeamManager.GetTeamWithIndex(1).Add(foe);
            EngineLoop.RunFrames(1);
            return (mech, foe);
        }

        [Fact]
        public void AMechMovesTurnsAndJumpsOffTheGround()
        {
            BeginBattle();
            BeginUpdateQueue();
            var ground = new GameObject("ground").AddComponent<BoxCollider>();
            ground.size = new Vector3(100f, 1f, 100f);
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            var mech = MakeFullMech("mech", Vector3.zero, 1000f, body =>
            {
                var jump = body.AddComponent<JumpAbility>();
                Host.GameHost.Set(jump, "_duration", 1f);
                Host.GameHost.Set(jump, "_equipmentSlotIndex", new int[0]);
                Host.GameHost.Set(jump, "mutatorComponents", new Game.Mutator.BaseMutatorComponent[0]);
            });
            var motion = Iface.FindIface<IMotion>(mech);
            var dynamics = Iface.FindIface<MechDynamics>(mech);
            var animator = mech.GetComponent<Animator>();
            animator.Play("motion");
            EngineLoop.RunFrames(2);
            Assert.True(dynamics.isGrounded);

            // The stick pushes right at full speed: the mech starts moving, its speed rises and it turns right.
            motion.Move(Vector3.right, 1f);
            EngineLoop.RunFrames(30);

            Assert.True(motion.isMoving);
            Assert.True(((AnimMotion)motion).currentSpeedFactor > 0.9f);
            Assert.Equal(1f, Vector3.Dot(mech.transform.forward, Vector3.right), 2);

            // The jump button: the jump waits for the animator's jump state, then pushes up and
            // along the move.
            mech.GetComponent<JumpAbility>().OnAction();
            Assert.True(animator.GetBool("jump"));
            animator.Play("jump");
            EngineLoop.RunFrames(1);

            Assert.False(animator.GetBool("jump"));
            Assert.Equal(new Vector3(4f, 12f, 0f), mech.rigidbody.velocity);

            // Rising fast with the ground out of reach below, the mech is in the air.
            mech.transform.position = new Vector3(0f, 5f, 0f);
            EngineLoop.RunFrames(1);
            Assert.False(dynamics.isGrounded);

            motion.Move(Vector3.right, 0f);
            EngineLoop.RunFrames(30);
            Assert.False(motion.isMoving);
        }

        [Fact]
        public void AnAimingMechFindsTheFoeAheadAndLocksItWhileInLockRange()
        {
            BeginBattle();
            BeginUpdateQueue();
            var mech = MakeFullMech("mech", Vector3.zero);
            var foe = MakeFullMech("foe", new Vector3(0f, 0f, 30f));
            var behind = MakeFullMech("behind", new Vector3(0f, 0f, -10f));
            TeamManager.GetTeamWithIndex(0).Add(mech);
            TeamManager.GetTeamWithIndex(1).Add(foe);
            TeamManager.GetTeamWithIndex(1).Add(behind);
            var targets = Iface.FindIface<ITargetController>(mech);
            var locking = Iface.FindIface<ITargetLocking>(mech);
            var states = new System.Collections.Generic.List<TargetLockState>();
            locking.TargetLockStateChangedEvent += (state, previous, source) => states.Add(state);
            Iface.FindIface<IAimingController>(mech).isAiming = true;
            Assert.Equal(TargetLockState.Disabled, locking.targetLockState);

            locking.RequireTargetLocking();
            EngineLoop.RunFrames(3);

            // The nearest foe in the aim cone is the target, not the nearer one behind.
            Assert.Same(foe, targets.target);
            Assert.Equal(TargetLockState.Locking, locking.targetLockState);

            // Lock time is one second; a full detection runs every third quarter second.
            EngineLoop.RunFrames(60);
            Assert.Equal(TargetLockState.Locked, locking.targetLockState);

            // Out of lock range the lock is lost but the target is kept.
            foe.transform.position = new Vector3(0f, 0f, 70f);
            EngineLoop.RunFrames(30);
            Assert.Same(foe, targets.target);
            Assert.Equal(TargetLockState.Unlocked, locking.targetLockState);

            // A destroyed target is dropped at once.
            foe.GetComponent<DamageController>().AffectHp(new DamageInfo(5000f, null, 0f));
            Assert.Null(targets.target);
            Assert.Equal(new[] { TargetLockState.Unlocked, TargetLockState.Locking, TargetLockState.Locked, TargetLockState.Unlocked }, states);

            locking.UnrequireTargetLocking();
            Assert.Equal(TargetLockState.Disabled, locking.targetLockState);
        }

        [Fact]
        public void AParticleGunSpendsAmmoPerShotHitsTheFoeAndReloadsWhenEmpty()
        {
            var (mech, foe) = FaceOff();
            var gun = Equip<ParticleGun>(mech, "gun", Gun(3f, 10f));
            var reloads = new System.Collections.Generic.List<bool>();
            gun.ReloadingEvent += (reloading, wasReloading, byAmmo, weapon) => reloads.Add(reloading);
            EngineLoop.RunFrames(1);

            gun.scheduledShotCount = 5;
            EngineLoop.RunFrames(12);

            // Three shots empty the gun; the reload locks shooting until the ammo is back.
            Assert.Equal(0f, gun.ammo);
            Assert.True(gun.isReloading);
            Assert.True(gun.isShootingLockedByReload);
            Assert.Equal(2, gun.scheduledShotCount);
            Assert.Equal(970f, foe.GetComponent<DamageController>().hp, 3);

            EngineLoop.RunFrames(30);

            Assert.False(gun.isReloading);
            Assert.Equal(0, gun.scheduledShotCount);
            Assert.Equal(1f, gun.ammo);
            Assert.Equal(950f, foe.GetComponent<DamageController>().hp, 3);
            Assert.Equal(1000f, mech.GetComponent<DamageController>().hp, 3);
            Assert.Equal(5, gun.shotCounter);
        }

        [Fact]
        public void ATapOfABurstGunFiresTheWholeBurstAndTheNextWaitsTheBurstInterval()
        {
            var (mech, foe) = FaceOff();
            // Bursts of three a second apart.
            var gun = Equip<ParticleGun>(mech, "burst", Gun(30f, 10f));
            EngineLoop.RunFrames(1);

            gun.scheduledShotCount = 1;
            EngineLoop.RunFrames(15);
            Assert.Equal(3, gun.shotCounter);
            Assert.Equal(970f, foe.GetComponent<DamageController>().hp, 3);

            // Held down: the next burst starts a burst interval after the last one began its wait.
            gun.scheduledShotCount = int.MaxValue;
            EngineLoop.RunFrames(15);
            Assert.Equal(3, gun.shotCounter);
            EngineLoop.RunFrames(20);
            Assert.Equal(6, gun.shotCounter);
        }

        [Fact]
        public void ALockGunFinishesTheBurstWhoseLockIsLostAndThenWaitsForANewLock()
        {
            var (mech, foe) = FaceOff();
            // Bursts of three a second apart, shooting only while its mech holds a target lock.
            var gun = Equip<ParticleGun>(mech, "lock", Gun(30f, 10f));
            var locking = Iface.FindIface<ITargetLocking>(mech);
            Iface.FindIface<IAimingController>(mech).isAiming = true;

            // Held down: the first shot leaves once the foe is locked.
            gun.scheduledShotCount = int.MaxValue;
            Assert.True(EngineLoop.RunUntil(() => gun.shotCounter == 1, 120));
            Assert.Equal(TargetLockState.Locked, locking.targetLockState);

            // The foe destroyed mid-burst: the lock is lost, the burst still ends, then the gun waits.
            foe.GetComponent<DamageController>().AffectHp(new DamageInfo(5000f, null, 0f));
            Assert.Equal(TargetLockState.Unlocked, locking.targetLockState);
            EngineLoop.RunFrames(90);
            Assert.Equal(3, gun.shotCounter);
            Assert.True(gun.shootingLockCount > 0);
        }

        [Fact]
        public void AChargeGunChargesWhileReleasedAndFiresItsChargeOnPress()
        {
            var (mech, foe) = FaceOff();
            // Up to five charges, two a second.
            var gun = Equip<ChargeParticleGun>(mech, "charge", Gun(10f, 10f));
            var charging = new System.Collections.Generic.List<bool>();
            gun.ChargeStateChangedEvent += (isCharging, weapon) => charging.Add(isCharging);
            Assert.True(gun.isCharging);

            // Two charges a second, from the activation on.
            EngineLoop.RunFrames(61);
            Assert.InRange(gun.chargeValue, 4f, 4.1f);

            // Press: the charge leaves as one shot of four projectiles.
            gun.scheduledShotCount = int.MaxValue;
            EngineLoop.RunFrames(5);
            Assert.False(gun.isCharging);
            Assert.Equal(6f, gun.ammo);
            Assert.Equal(4, gun.shotCounter);
            Assert.Equal(960f, foe.GetComponent<DamageController>().hp, 3);

            // Release: charging starts again from the minimum.
            gun.scheduledShotCount = 0;
            Assert.True(gun.isCharging);
            Assert.Equal(1f, gun.chargeValue);
            Assert.Equal(new[] { false, true }, charging);
        }

        [Fact]
        public void ARocketBlastDamagesEachFoeInItsRadiusOnce()
        {
            BeginBattle();
            BeginUpdateQueue();
            var mech = MakeFullMech("mech", Vector3.zero);
            var near = MakeFullMech("near", new Vector3(0f, 0f, 20f));
            var arm = new GameObject("arm");
            arm.transform.SetParent(near.transform, false);
            arm.transform.localPosition = new Vector3(1f, 1f, 0f);
            arm.AddComponent<SphereCollider>();
            Host.GameHost.Set(arm.AddComponent<Hitable>(), "_damageController", near.GetComponent<DamageController>());
            var edge = MakeFullMech("edge", new Vector3(4f, 0f, 20f));
            var far = MakeFullMech("far", new Vector3(10f, 0f, 20f));
            TeamManager.GetTeamWithIndex(0).Add(mech);
            foreach (var foe in new[] { near, edge, far })
                TeamManager.GetTeamWithIndex(1).Add(foe);
            EngineLoop.RunFrames(1);
            var launcher = Equip<RocketLauncher>(mech, "rocket", ("_damage", 100f));

            // Its rocket comes down at a point (rockets fly as particles, which the engine stand-in
            // does not move): the blast is the launcher's own, of a radius of 4 m.
            Assert.Equal(4f, ((ISplashWeapon)launcher).damageRadius);
            var hit = new RaycastHit { point = new Vector3(0.5f, 0f, 20f), normal = Vector3.up };
            typeof(RocketLauncher).GetMethod("ProcessHit", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(RaycastHit).MakeByRefType() }, null)
                .Invoke(launcher, new object[] { hit });

            Assert.Equal(900f, near.GetComponent<DamageController>().hp, 3);
            Assert.Equal(900f, edge.GetComponent<DamageController>().hp, 3);
            Assert.Equal(1000f, far.GetComponent<DamageController>().hp, 3);
            Assert.Equal(1000f, mech.GetComponent<DamageController>().hp, 3);
        }

        [Fact]
        public void AShocktrainThatPassesOverHiddenMechsStillTracesAHiddenOneItHits()
        {
            var (mech, foe) = FaceOff();
            foe.stealth = true;
            var hitable = foe.GetComponent<Hitable>();

            var trace = Game.Weapon.Shocktrain.ShocktrainTraceCalculator.CalculateTrace(mech.gameObject.layer, ~0, hitable, 3, 30f,
                false, false, false, false, 1f, true);

            Assert.Same(hitable, Assert.Single(trace));
        }

        [Fact]
        public void AnAbilityWithChargesRunsForItsDurationAndWaitsForACharge()
        {
            BeginBattle();
            BeginUpdateQueue();
            var mech = MakeFullMech("mech", Vector3.zero);
            var boost = new GameObject("boost");
            boost.transform.SetParent(mech.transform, false);
            var mutator = boost.AddComponent<Game.Mutator.MechMutator>();
            mutator.enabled = false;
            boost.SetActive(false);
            var ability = boost.AddComponent<NetworkAbilityWithCharges>();
            Host.GameHost.Set(ability, "_duration", 2f);
            Host.GameHost.Set(ability, "_activateCooldown", 3f);
            Host.GameHost.Set(ability, "_maxChargesCount", 2);
            Host.GameHost.Set(ability, "_chargeRegenerationTime", 5f);
            Host.GameHost.Set(ability, "_equipmentSlotIndex", new int[0]);
            Host.GameHost.Set(ability, "mutatorComponents", new Game.Mutator.BaseMutatorComponent[] { mutator });
            boost.SetActive(true);
            var changes = new System.Collections.Generic.List<bool>();
            ability.ActiveStateChanged += changes.Add;
            EngineLoop.RunFrames(1);

            // Pressed: active for two seconds with its mutators on; a press meanwhile does nothing.
            ability.OnAction();
            Assert.True(mutator.enabled);
            EngineLoop.RunFrames(30);
            ability.OnAction();
            EngineLoop.RunFrames(35);
            Assert.False(mutator.enabled);
            Assert.Equal(new[] { true, false }, changes);

            // The cooldown (three seconds from the start) is over: the second charge runs.
            EngineLoop.RunFrames(30);
            ability.OnAction();
            EngineLoop.RunFrames(70);
            Assert.Equal(new[] { true, false, true, false }, changes);

            // No charge left until one comes back: five seconds after the first use, plus the two
            // seconds each use was active.
            ability.OnAction();
            Assert.Equal(4, changes.Count);
            EngineLoop.RunFrames(60);
            ability.OnAction();
            Assert.Equal(4, changes.Count);
            EngineLoop.RunFrames(50);
            ability.OnAction();
            Assert.Equal(new[] { true, false, true, false, true }, changes);
        }

        [Fact]
        public void AJammerAbilityMarksItsMechForItsDurationAndAKillStreakIsAnnouncedOnce()
        {
            BeginBattle();
            BeginUpdateQueue();
            var mech = MakeFullMech("mech", Vector3.zero);
            var jammer = new GameObject("jammer");
            jammer.SetActive(false);
            jammer.transform.SetParent(mech.transform, false);
            var mark = jammer.AddComponent<Game.Abilities.Components.StatusEffectComponent>();
            Host.GameHost.Set(mark, "_statusEffectType", Game.StatusEffects.StatusEffectsEnum.Jammer);
            var ready = jammer.AddComponent<Game.Abilities.States.AbilityStateWaitForClick>();
            Host.GameHost.Set(ready, "_components", new Game.Abilities.Components.AbilityComponent[0]);
            var working = jammer.AddComponent<Game.Abilities.States.AbilityStateWithDuration>();
            Host.GameHost.Set(working, "_components", new Game.Abilities.Components.AbilityComponent[] { mark });
            Host.GameHost.Set(working, "_duration", 2f);
            var ability = jammer.AddComponent<NetworkAbilityCustomizable>();
            Host.GameHost.Set(ability, "_states", new Game.Abilities.States.AbilityState[] { ready, working });
            jammer.SetActive(true);
            EngineLoop.RunFrames(1);
            var effects = Iface.FindIface<Game.StatusEffects.IStatusEffectManager>(mech);
            Assert.False(effects.IsActive(Game.StatusEffects.StatusEffectsEnum.Jammer));

            ability.OnAction();
            Assert.True(effects.IsActive(Game.StatusEffects.StatusEffectsEnum.Jammer));
            EngineLoop.RunFrames(65);
            Assert.False(effects.IsActive(Game.StatusEffects.StatusEffectsEnum.Jammer));
            Assert.Same(ready, ability.CurrentState);

            // A kill streak from the server is announced once with its size; outside a
            // free-for-all match it puts no mark on the killer.
            var streaks = new MultiKillService();
            var announced = new System.Collections.Generic.List<short>();
            streaks.OnMultiKillHappened += (killer, streak, tokens) => announced.Add(streak);
            streaks.HandleKill(mech, 2, 1000, 5000, 1);
            streaks.HandleKill(mech, 2, 1000, 5000, 1);
            streaks.HandleKill(mech, 3, 2000, 5000, 1);

            Assert.Equal(new short[] { 2, 3 }, announced);
            Assert.Equal("combat/multikill/kill_5", streaks.GetLocKeyForStreak(9));
            Assert.False(effects.IsActive(Game.StatusEffects.StatusEffectsEnum.MultiKill));
        }
        // A combat actor with a body collider, as the zone tests need no more of a mech.
        private static BaseCombatActor MakeMech(string name, Vector3 position)
        {
            var body = new GameObject(name);
            body.SetActive(false);
            body.transform.position = position;
            body.AddComponent<CapsuleCollider>();
            var mech = body.AddComponent<BaseCombatActor>();
            body.SetActive(true);
            return mech;
        }

        // A capture zone of the host's locations (a copy of the prefab their zones are copies of).
        private static CaptureZone LocationZone()
        {
            return Object.Instantiate(Resources.Load<GameObject>(Host.GameHost.CaptureZonePrefab)).GetComponent<CaptureZone>();
        }

        // A point at a distance east of the zone's centre.
        private static Vector3 East(CaptureZone zone, float distance)
        {
            return zone.transform.position + new Vector3(distance, 0f, 0f);
        }

        private static KOHGame StartKoh(Team playerTeam, params CaptureZone[] zones)
        {
            new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var game = new KOHGame { Strategy = KOHGame.WorkStrategy.ClientControlsZones, team = playerTeam };
            game.captureZones = zones;
            return game;
        }

        [Fact]
        public void AMechWalkingIntoTheZoneTriggerCapturesItAndItsTeamScores()
        {
            BeginBattle();
            Team friends = TeamManager.GetTeamWithIndex(1);
            var zone = LocationZone();
            var game = StartKoh(friends, zone);
            var mech = MakeMech("mech", East(zone, 30f));
            friends.Add(mech);
            EngineLoop.RunFrames(1);
            Assert.Equal(ZoneState.Neutral, zone.controller.State);

            mech.transform.position = East(zone, Host.GameHost.ZoneRadius - 1f);
            EngineLoop.RunFrames(1);
            Assert.Equal(ZoneState.DuringCapture, zone.controller.State);
            Assert.True(zone.controller.IsActorInZone(mech));

            // One member takes 5 s at 0.2 a second; the match ticks every half second.
            for (int tick = 0; tick < 10; tick++)
                game.Update(0.5f);

            Assert.Equal(ZoneState.Captured, zone.controller.State);
            Assert.Equal(CaptureZone.State.CapturedByFriends, zone.state);
            Assert.Equal(10, game.friendsScore);
            Assert.Equal(0, game.foesScore);

            mech.transform.position = East(zone, 30f);
            EngineLoop.RunFrames(1);
            Assert.False(zone.controller.IsActorInZone(mech));
            Assert.Equal(ZoneState.Captured, zone.controller.State);
        }

        [Fact]
        public void AFoeInTheZoneBlocksTheCaptureAndAClosedZoneTakesNobody()
        {
            BeginBattle();
            Team friends = TeamManager.GetTeamWithIndex(1);
            var open = LocationZone();
            var closed = Object.Instantiate(open, East(open, 50f), Quaternion.identity);
            closed.state = CaptureZone.State.Next;
            var game = StartKoh(friends, open, closed);
            var mech = MakeMech("mech", open.transform.position);
            var foe = MakeMech("foe", East(open, 1f));
            var late = MakeMech("late", East(open, 50f));
            friends.Add(mech);
            friends.Add(late);
            TeamManager.GetTeamWithIndex(0).Add(foe);
            EngineLoop.RunFrames(1);

            for (int tick = 0; tick < 4; tick++)
                game.Update(0.5f);

            Assert.Equal(0f, open.controller.CaptureValue);
            Assert.False(closed.controller.IsActorInZone(late));

            Object.Destroy(foe.gameObject);
            EngineLoop.RunFrames(1);
            game.RemoveActor(foe, TeamManager.GetTeamWithIndex(0));
            game.Update(0.5f);

            Assert.Equal(0.1f, open.controller.CaptureValue, 3);
            Assert.Equal(ZoneState.DuringCapture, open.controller.State);
        }

    }
}
