/*
 * Checks the lifecycle a MapZone drives over the parts attached to it: start then activate in
 * attachment order, deactivate then destroy when its object goes, a part leaving mid-start and a
 * part joining late. Each test resets EngineLoop first, and the Engine collection keeps xUnit from
 * running these tests in parallel with the others that use it.
 */
using System.Collections.Generic;
using Game.Actor;
using Game.Environment;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    [Collection("Engine")]
    public class ActorTests
    {
        // Records the actor's calls, as the mech's parts (motion, jumping, weapons) receive them.
        private class Part : ActorComponent
        {
            /// <summary>
            /// One list is shared by all parts of a test, so the order of calls across parts can be
            /// asserted.
            /// </summary>
            public readonly List<string> Calls;
            public readonly string Name;
            public bool LeaveOnStart;

            public Part(string name, List<string> calls) { Name = name; Calls = calls; }

            public override void OnActorStart()
            {
                Calls.Add(Name + ".start");
                // Detaches the part from inside its own start; the second test checks that the
                // remaining parts still start.
                if (LeaveOnStart)
                    actor = null;
            }

            public override void OnActorActivate() { Calls.Add(Name + ".activate"); }
            public override void OnActorDeactivate() { Calls.Add(Name + ".deactivate"); }
            public override void OnActorDestroy() { Calls.Add(Name + ".destroy"); base.OnActorDestroy(); }
        }

        [Fact]
        public void StartingAnActorStartsThenActivatesItsPartsOnceAndDestroyEndsThem()
        {
            EngineLoop.Reset();
            var calls = new List<string>();
            var zone = new GameObject("zone").AddComponent<MapZone>();
            var motion = new Part("motion", calls) { actor = zone };
            var weapon = new Part("weapon", calls) { actor = zone };

            Assert.Equal(ActorState.NotStarted, zone.actorState);
            // The part attached first is the head.
            Assert.Same(motion, zone.headComponent);

            zone.Start();
            EngineLoop.RunFrames(2, 0.02f);

            Assert.Equal(ActorState.Active, zone.actorState);
            Assert.Equal(new[] { "motion.start", "weapon.start", "motion.activate", "weapon.activate" }, calls);

            calls.Clear();
            // Object.Destroy takes effect only when a frame runs, so one frame is run before the
            // checks.
            Object.Destroy(zone.gameObject);
            EngineLoop.RunFrames(1, 0.02f);

            // Every part is deactivated before any is destroyed, each step in attachment order.
            Assert.Equal(new[] { "motion.deactivate", "weapon.deactivate", "motion.destroy", "weapon.destroy" }, calls);
            Assert.Null(motion.actor);
            Assert.Null(zone.headComponent);
        }

        [Fact]
        public void APartLeavingDuringTheStartDoesNotStopTheOthers()
        {
            EngineLoop.Reset();
            var calls = new List<string>();
            var zone = new GameObject("zone").AddComponent<MapZone>();
            var network = new Part("network", calls) { actor = zone, LeaveOnStart = true };
            var motion = new Part("motion", calls) { actor = zone };

            zone.Start();

            // network is never activated, since it left during its start, but motion still starts
            // and activates.
            Assert.Equal(new[] { "network.start", "motion.start", "motion.activate" }, calls);
            Assert.Null(network.actor);
            Assert.Same(motion, zone.headComponent);
            // motion is now the head with nothing before it, so the part that left was unlinked.
            Assert.Null(motion.prevComponent);
        }

        [Fact]
        public void APartJoiningARunningActorIsStartedAndActivatedAtOnce()
        {
            EngineLoop.Reset();
            var calls = new List<string>();
            var zone = new GameObject("zone").AddComponent<MapZone>();
            zone.Start();

            var late = new Part("late", calls) { actor = zone };

            // No frame is run: joining an actor that has already started starts and activates the
            // part at once.
            Assert.Equal(new[] { "late.start", "late.activate" }, calls);

            calls.Clear();
            late.actor = null;
            Assert.Null(zone.headComponent);
            // Detaching from a running actor sends the part neither deactivate nor destroy.
            Assert.Empty(calls);
        }
    }
}
