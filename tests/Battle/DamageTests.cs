using Game.Damage;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    [Collection("Engine")]
    public class DamageTests
    {
        // A mech body as its prefab holds it: the max hp is set before the object wakes.
        private static DamageController MakeBody(float maxHp)
        {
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
            Assert.Equal(DamageResult.Damaged, body.AffectHp(new DamageInfo(30f, null, 0f)));
            Assert.Equal(70f, body.hp, 3);
            Assert.Equal(0.7f, body.health, 3);

            Assert.Equal(DamageResult.Destructed, body.AffectHp(new DamageInfo(500f, null, 0f)));
            Assert.Equal(0f, body.hp);
            Assert.True(body.isDestructed);
            Assert.Equal(1, destructed);

            // A destroyed body takes nothing more.
            Assert.Equal(DamageResult.Ignored, body.AffectHp(new DamageInfo(10f, null, 0f)));
            Assert.Equal(1, destructed);
        }

        [Fact]
        public void ServerDamageIgnoresTheClientScaleAndTinyHitsAreIgnored()
        {
            EngineLoop.Reset();
            var body = MakeBody(100f);

            Assert.Equal(DamageResult.Ignored, body.AffectHp(new DamageInfo(0.0005f, null, 0f)));
            Assert.Equal(100f, body.hp, 3);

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

            body.maxHP = 200f;

            Assert.Equal(100f, body.hp, 3);
            Assert.Equal(0.5f, body.health, 3);
        }
    }
}
