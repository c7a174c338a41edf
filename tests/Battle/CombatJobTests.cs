using Game.ActorTools;
using Game.Team;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    // The combat jobs of a battle, each through the real classes on the engine stand-in.
    [Collection("Engine")]
    public class CombatJobTests
    {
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

        // A capture zone as a location holds it: a trigger sphere, its ray and its projected area.
        private static CaptureZone MakeZone(Vector3 position, float radius)
        {
            var body = new GameObject("zone");
            body.SetActive(false);
            body.transform.position = position;
            var trigger = body.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = radius;
            var zone = body.AddComponent<CaptureZone>();
            zone.neutralRay = new GameObject("ray");
            zone.neutralRay.AddComponent<MeshRenderer>().material = new Material((Shader)null);
            zone.neutralZone = new GameObject("area");
            zone.neutralZone.AddComponent<Projector>().material = new Material((Shader)null);
            body.SetActive(true);
            return zone;
        }

        private static KOHGame StartKoh(Team playerTeam, params CaptureZone[] zones)
        {
            new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var game = new KOHGame { Strategy = KOHGame.WorkStrategy.ClientControlsZones, team = playerTeam };
            game.captureZones = zones;
            return game;
        }

        private static void BeginBattle()
        {
            EngineLoop.Reset();
            Host.ProjectSettings.Apply();
            TeamManager.ClearTeams();
        }

        [Fact]
        public void AMechWalkingIntoTheZoneTriggerCapturesItAndItsTeamScores()
        {
            BeginBattle();
            Team friends = TeamManager.GetTeamWithIndex(1);
            var zone = MakeZone(Vector3.zero, 5f);
            var game = StartKoh(friends, zone);
            var mech = MakeMech("mech", new Vector3(30f, 0f, 0f));
            friends.Add(mech);
            EngineLoop.RunFrames(1);
            Assert.Equal(ZoneState.Neutral, zone.controller.State);

            mech.transform.position = new Vector3(4f, 0f, 0f);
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

            mech.transform.position = new Vector3(30f, 0f, 0f);
            EngineLoop.RunFrames(1);
            Assert.False(zone.controller.IsActorInZone(mech));
            Assert.Equal(ZoneState.Captured, zone.controller.State);
        }

        [Fact]
        public void AFoeInTheZoneBlocksTheCaptureAndAClosedZoneTakesNobody()
        {
            BeginBattle();
            Team friends = TeamManager.GetTeamWithIndex(1);
            var open = MakeZone(Vector3.zero, 5f);
            var closed = MakeZone(new Vector3(50f, 0f, 0f), 5f);
            closed.state = CaptureZone.State.Next;
            var game = StartKoh(friends, open, closed);
            var mech = MakeMech("mech", Vector3.zero);
            var foe = MakeMech("foe", new Vector3(1f, 0f, 0f));
            var late = MakeMech("late", new Vector3(50f, 0f, 0f));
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
