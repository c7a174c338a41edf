/*
 * Exercises DamageController and the battle stack on a live Unity engine loop: direct hp changes,
 * server damage, max hp rescaling, kills that remove a mech from its team, energy shields, crit
 * stages, laser heat and beam range, and the mesh merge used for wrecks. Simple cases build a bare
 * body with MakeBody after EngineLoop.Reset. Battle cases use the setup helpers imported
 * statically from CombatJobTests, equip a weapon, set scheduledShotCount and step frames with
 * EngineLoop.RunFrames before asserting. The asserts show that Gun(10f, 10f) lands 10 points per
 * hit.
 */
using System.Collections.Generic;
using Game.Actor;
using Game.Damage;
using Game.Team;
using Game.Weapon;
using UnityEngine;
using Xunit;
using static Tests.Battle.CombatJobTests;

namespace Tests.Battle
{
    /// <summary>
    /// xUnit never runs tests of one collection in parallel, so these tests can share the engine
    /// loop and team state without racing.
    /// </summary>
    [Collection("Engine")]
    public class DamageTests
    {
        // A mech body as its prefab holds it: the max hp is set before the object wakes.
        private static DamageController MakeBody(float maxHp)
        {
            // Unity runs Awake for a component added to an inactive object only once the object is
            // activated, so the maxHP written between the two SetActive calls is in place when
            // DamageController starts and fills hp from it.
            var body = new GameObject("mech");
            body.SetActive(false);
            var damage = body.AddComponent<DamageController>();
            damage.maxHP = maxHp;
            body.SetActive(true);
            return damage;
        }

        [Fact]
        public void HitsLowerHpAndTheLethalOneDestructsOnce()
        {
            EngineLoop.Reset();
            var body = MakeBody(100f);
            int destructed = 0;
            body.DestructedEvent += (controller, info) => destructed++;

            Assert.Equal(100f, body.hp, 3);
            // 100 hp minus 30 leaves 70, and health is hp over maxHP: 70 / 100 = 0.7.
            Assert.Equal(DamageResult.Damaged, body.AffectHp(new DamageInfo(30f, null, 0f)));
            Assert.Equal(70f, body.hp, 3);
            Assert.Equal(0.7f, body.health, 3);

            // Damage beyond the remaining 70 hp clamps hp at 0 rather than going negative, returns
            // Destructed and raises DestructedEvent.
            Assert.Equal(DamageResult.Destructed, body.AffectHp(new DamageInfo(500f, null, 0f)));
            Assert.Equal(0f, body.hp);
            Assert.True(body.isDestructed);
            Assert.Equal(1, destructed);

            // A destroyed body takes nothing more.
            Assert.Equal(DamageResult.Ignored, body.AffectHp(new DamageInfo(10f, null, 0f)));
            // The count staying at 1 shows the event fires only on the transition to destroyed.
            Assert.Equal(1, destructed);
        }

        [Fact]
        public void ServerDamageIgnoresTheClientScaleAndTinyHitsAreIgnored()
        {
            EngineLoop.Reset();
            var body = MakeBody(100f);

            // A hit of this size returns Ignored and leaves hp at 100, so damage this small is
            // dropped rather than applied.
            Assert.Equal(DamageResult.Ignored, body.AffectHp(new DamageInfo(0.0005f, null, 0f)));
            Assert.Equal(100f, body.hp, 3);

            // Server damage is applied at its full amount: 100 - 40 = 60.
            Assert.Equal(DamageResult.Damaged, body.InflictServerDamage(new DamageInfo(40f, null, 0f)));
            Assert.Equal(60f, body.hp, 3);

            // After a server hit the client scale stays 0 until it is set again.
            Assert.Equal(DamageResult.Ignored, body.AffectHp(new DamageInfo(40f, null, 0f)));
            Assert.Equal(60f, body.hp, 3);
        }

        [Fact]
        public void RaisingMaxHpKeepsTheShareOfHpLeft()
        {
            EngineLoop.Reset();
            var body = MakeBody(100f);
            body.AffectHp(new DamageInfo(50f, null, 0f));

            // Setting maxHP on a live body rescales hp. 50 of 100 is half, so at 200 hp becomes
            // 100 and health stays 0.5.
            body.maxHP = 200f;

            Assert.Equal(100f, body.hp, 3);
            Assert.Equal(0.5f, body.health, 3);
        }

        [Fact]
        public void AMechsMaxHpFollowsItsStatsFromTheServerEachTimeTheyChange()
        {
            BeginBattle();
            BeginUpdateQueue();
            var mech = MakeFullMech("mech", Vector3.zero);
            var body = mech.GetComponent<DamageController>();

            // HpMech scales the mech's base max hp: 1.5 gives 1500, and NotModified returns it to
            // the base of 1000. Each update therefore recomputes from the base instead of
            // compounding on the last value.
            mech.UpdateMechStats(new BattleMechs.Client.Message.Battle.Stats.MechStats { AbilityCooldown = 1f, HpMech = 1.5f, HpShields = 1f, Speed = 1f });
            Assert.Equal(1500f, body.maxHP, 3);

            mech.UpdateMechStats(BattleMechs.Client.Message.Battle.Stats.MechStats.NotModified);
            Assert.Equal(1000f, body.maxHP, 3);
        }

        [Fact]
        public void AMechShotDownStopsLeavesItsTeamAndARespawnFromItsPrefabStartsWhole()
        {
            BeginBattle();
            BeginUpdateQueue();
            var mech = MakeFullMech("mech", Vector3.zero);
            // The prefab is kept so a second instance can be made later; the respawn starting at
            // 25 hp shows this value becomes its max hp.
            var prefab = MechPrefab("foe", new Vector3(0f, 0f, 20f), 25f);
            var foe = Object.Instantiate(prefab);
            foe.gameObject.SetActive(true);
            Team foes = TeamManager.GetTeamWithIndex(1);
            TeamManager.GetTeamWithIndex(0).Add(mech);
            foes.Add(foe);
            var removed = new List<DamageInfo>();
            // The handler records the DamageInfo passed on removal, so the test can check which
            // weapon caused the kill.
            foes.memberRemovedEvent += (member, index, team, info) => removed.Add(info);
            EngineLoop.RunFrames(1);
            var gun = Equip<ParticleGun>(mech, "gun", Gun(10f, 10f));
            EngineLoop.RunFrames(1);

            // At 10 per hit the 25 hp foe goes to 15, then 5, and then is destroyed; twenty frames
            // leave time for all five shots to be fired.
            gun.scheduledShotCount = 5;
            EngineLoop.RunFrames(20);

            // The third hit kills; the shots after it fly on through the wreck's place.
            var body = foe.GetComponent<DamageController>();
            Assert.True(body.isDestructed);
            Assert.Equal(ActorState.Destructed, foe.actorState);
            Assert.Empty(foes.Members);
            // Exactly one removal happens and its causer is the gun, so the lethal DamageInfo is
            // what the team hands to memberRemovedEvent.
            Assert.Same(gun, Assert.Single(removed).causer);

            // A fresh instance of the same prefab gets its own DamageController at full hp,
            // untouched by the destroyed one.
            var respawn = Object.Instantiate(prefab);
            respawn.gameObject.SetActive(true);
            foes.Add(respawn);
            EngineLoop.RunFrames(1);

            Assert.Equal(25f, respawn.GetComponent<DamageController>().hp, 3);
            Assert.Equal(ActorState.Active, respawn.actorState);
            Assert.Single(foes.Members);
        }

        [Fact]
        public void AnEnergyShieldTakesTheHitsUntilItBreaksThenTheMechDoes()
        {
            // The holder stays inactive, so the shield object parented to it is not woken while it
            // serves as the prefab that EnergyShieldSource spawns.
            var holder = new GameObject("prefabs");
            holder.SetActive(false);
            var (mech, foe) = FaceOffWith(body =>
            {
                var shield = new GameObject("shield");
                shield.transform.SetParent(holder.transform, false);
                var sphere = shield.AddComponent<SphereCollider>();
                sphere.radius = 3f;
                var wall = shield.AddComponent<EnergyShieldCollider>();
                Host.GameHost.Set(wall, "_collider", sphere);
                var pool = shield.AddComponent<DamageController>();
                // The pool's own maxHP of 1 is not the shield's hp: after two 10-point hits the
                // system reports 5, which is the source's _maxHP of 25 minus 20.
                pool.maxHP = 1f;
                Host.GameHost.Set(pool, "_isShield", true);
                Host.GameHost.Set(shield.AddComponent<Hitable>(), "_damageController", pool);
                var system = shield.AddComponent<EnergyShieldSystem>();
                Host.GameHost.Set(system, "_colliders", new[] { wall });
                Host.GameHost.Set(system, "_updateInterval", 0.5f);
                var generator = new GameObject("generator");
                generator.transform.SetParent(body.transform, false);
                var source = generator.AddComponent<EnergyShieldSource>();
                Host.GameHost.Set(source, "_maxHP", 25f);
                Host.GameHost.Set(source, "_shieldSystemPrefab", shield);
                source.actor = body.GetComponent<Mech>();
            });
            // The shield system is found by the name "EnergyShield" through the IEnergyShieldOwner
            // interface on the foe.
            var shieldSystem = Game.Common.Iface.FindIface<IEnergyShieldOwner>(foe).GetShieldSystem("EnergyShield");
            var gun = Equip<ParticleGun>(mech, "gun", Gun(10f, 10f));
            EngineLoop.RunFrames(1);
            Assert.True(shieldSystem.IsShieldActive);

            gun.scheduledShotCount = 2;
            EngineLoop.RunFrames(10);
            // Two shots of 10 take the shield from 25 to 5, while the mech keeps all 1000 hp
            // because the shield collider takes the hits.
            Assert.Equal(5f, shieldSystem.Hp, 3);
            Assert.Equal(1000f, foe.GetComponent<DamageController>().hp, 3);

            // The third hit breaks it: its collider goes, and the next shots reach the mech.
            gun.scheduledShotCount = 3;
            EngineLoop.RunFrames(15);
            Assert.False(shieldSystem.IsShieldActive);
            Assert.Equal(0f, shieldSystem.Hp);
            // Of the three shots, the first takes the shield's last 5 hp and the shield reads 0,
            // not -5, with no surplus carried to the mech. The other two reach the mech: 1000 - 20
            // = 980.
            Assert.Equal(980f, foe.GetComponent<DamageController>().hp, 3);
        }

        [Fact]
        public void PassingACritStageRollsACritThatLamesTheMech()
        {
            var crits = new List<int>();
            var (mech, foe) = FaceOffWith(body =>
            {
                var crit = body.AddComponent<MechCritDamageController>();
                // Each config is a crit stage keyed by a health share. With probability 1,
                // crossing a stage always fires its motion crit.
                crit.critEventsConfig = new[]
                {
                    new CritEventsConfig { health = 0.985f, probability = 1f, types = (int)CritType.MOTION },
                    new CritEventsConfig { health = 0.5f, probability = 1f, types = (int)CritType.MOTION },
                };
                crit.weaponSlotCritEvents = new WeaponSlotCritEvent[0];
                crit.motionCritEvent = new MechMotionCritEvent();
                crit.CritEventExecutedEvent += (controller, index, attacker) => crits.Add(index);
            });
            var gun = Equip<ParticleGun>(mech, "gun", Gun(10f, 10f));
            var motionCrit = foe.GetComponent<MechCritDamageController>().motionCritEvent;
            EngineLoop.RunFrames(1);

            // The foe FaceOffWith builds has 1000 hp, as the shield test shows, so one 10-point
            // hit leaves health at 0.99, still above 0.985.
            gun.scheduledShotCount = 1;
            EngineLoop.RunFrames(8);
            Assert.Empty(crits);

            // The second hit drops health to 0.98, past the first stage, so stage index 0 fires
            // once and the motion crit moves to stage 1.
            gun.scheduledShotCount = 1;
            EngineLoop.RunFrames(8);
            Assert.Equal(new[] { 0 }, crits);
            Assert.Equal(1, motionCrit.currentStage);

            // The next stage waits for half health.
            gun.scheduledShotCount = 3;
            // Three more hits only reach 0.95, far from the 0.5 stage, so the list still holds one
            // crit.
            EngineLoop.RunFrames(15);
            Assert.Single(crits);
        }

        [Fact]
        public void ALaserHeatsItsTargetSoEachHitBurnsMoreAndTheHeatFadesAfter()
        {
            DOTController heat = null;
            var (mech, foe) = FaceOffWith(body =>
            {
                heat = body.AddComponent<DOTController>();
                // Heat builds to at most 0.3 and drains at 0.1. Pointing the Hitable's
                // _dotController at it makes laser hits on the body feed this accumulator.
                Host.GameHost.Set(heat, "_maxAccumulatedValue", 0.3f);
                Host.GameHost.Set(heat, "_decreaseRate", 0.1f);
                Host.GameHost.Set(body.GetComponent<Hitable>(), "_dotController", heat);
            });
            var laser = Equip<Laser>(mech, "laser",
                ("_shotInterval", 0.1f), ("_ammoConsumptionPerShot", 1f), ("_ammoCapacity", 100f), ("_maxRange", 50f),
                ("_energyMaxRange", 50f), ("_accumulationRate", 1f), ("_damage", 100f));
            var hits = new List<float>();
            foe.GetComponent<DamageController>().Damaged += (controller, info) => hits.Add(info.damage);
            EngineLoop.RunFrames(1);

            laser.scheduledShotCount = 4;
            EngineLoop.RunFrames(12);

            // Each of the four recorded hits must be larger than the one before it, as the heat on
            // the target grows from hit to hit.
            Assert.Equal(4, hits.Count);
            for (int i = 1; i < hits.Count; i++)
                Assert.True(hits[i] > hits[i - 1]);
            Assert.True(heat.accumulatedValue > 0f);

            // Ninety frames with no shots let the decrease rate drain the heat to exactly 0, with
            // no negative remainder.
            EngineLoop.RunFrames(90);
            Assert.Equal(0f, heat.accumulatedValue);
        }

        [Fact]
        public void ALaserBeamPastAPartOfItsOwnMechEndsAtItsRange()
        {
            var (mech, foe) = FaceOff();
            // A part of the mech's own, two metres ahead of its weapon.
            var arm = new GameObject("arm");
            // The shared layer and a Hitable owned by the mech make the arm a hit target that
            // belongs to the firing mech.
            arm.layer = mech.gameObject.layer;
            arm.transform.SetParent(mech.transform, false);
            arm.transform.localPosition = new Vector3(0f, 1f, 2.5f);
            arm.AddComponent<SphereCollider>();
            arm.AddComponent<Hitable>().owner = mech;
            // Its range stops a metre and a half short of the foe.
            var laser = Equip<Laser>(mech, "laser",
                ("_shotInterval", 0.1f), ("_ammoConsumptionPerShot", 1f), ("_ammoCapacity", 100f), ("_maxRange", 18f),
                ("_energyMaxRange", 50f), ("_accumulationRate", 1f), ("_damage", 100f));
            EngineLoop.RunFrames(1);

            laser.scheduledShotCount = 4;
            EngineLoop.RunFrames(12);

            // All four shots count as fired, yet the foe keeps its 1000 hp, since the 18 metre
            // range ends before it.
            Assert.Equal(4, laser.shotCounter);
            Assert.Equal(1000f, foe.GetComponent<DamageController>().hp, 3);
        }

        // A shot-down mech's parts merge into its corpse's mesh: a part lacking normals is named in the
        // log, and the merge still takes every part and removes their renderers.
        [Fact]
        public void APartWithoutNormalsStillMergesIntoTheCorpsesMesh()
        {
            EngineLoop.Reset();
            // Both parts use this one material, and the merged result lists it once.
            var material = new Material((Shader)null);
            var parts = new List<MeshRenderer>();
            foreach (string name in new[] { "hull", "plate" })
            {
                var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up } };
                // Only the hull gets normals, so the plate is the part that lacks them.
                if (name == "hull")
                    mesh.normals = new[] { Vector3.back, Vector3.back, Vector3.back };
                mesh.SetTriangles(new[] { 0, 1, 2 }, 0);
                var part = new GameObject(name);
                part.AddComponent<MeshFilter>().sharedMesh = mesh;
                parts.Add(part.AddComponent<MeshRenderer>());
                parts[parts.Count - 1].sharedMaterials = new[] { material };
            }
            var logged = new List<string>();
            Application.LogCallback log = (text, trace, type) => logged.Add(text);
            Application.logMessageReceived += log;
            MeshesMerger.MeshAndMats merged;
            try
            {
                // Arguments 0 and parts.Count select the whole list. The log handler is removed in
                // finally, so it cannot outlive the test even if the merge throws.
                merged = MeshesMerger.CombineMeshesList(parts, 0, parts.Count);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }

            // Two triangles of three vertices each become one submesh indexed 0 to 5, with the
            // plate's vertices after the hull's.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, merged.mesh.GetTriangles(0));
            Assert.Equal(new[] { material }, merged.materials);
            Assert.Contains("Mesh cant merge because of no normals:plate", logged);
            // Unity's == reports a destroyed object as null, so this passes only once every part's
            // renderer has been destroyed by the merge.
            Assert.True(parts.TrueForAll(part => part == null));
        }

        // A corpse's merged mesh keeps its parts' second uv set.
        [Fact]
        public void TheCorpsesMergedMeshKeepsThePartsSecondUvs()
        {
            EngineLoop.Reset();
            var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, uv2 = new[] { Vector2.zero, Vector2.right, Vector2.up } };
            mesh.SetTriangles(new[] { 0, 1, 2 }, 0);
            var part = new GameObject("hull");
            part.AddComponent<MeshFilter>().sharedMesh = mesh;
            var renderer = part.AddComponent<MeshRenderer>();
            renderer.sharedMaterials = new[] { new Material((Shader)null) };

            var merged = MeshesMerger.CombineMeshesList(new List<MeshRenderer> { renderer }, 0, 1);

            // Assert.Equal compares the arrays element by element, so the merged uv2 must hold the
            // same three coordinates in the same order.
            Assert.Equal(mesh.uv2, merged.mesh.uv2);
        }
    }
}
