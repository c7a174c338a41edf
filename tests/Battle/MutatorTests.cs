/*
 * Checks that a mutator component raises its speed only while it is enabled and joined to a
 * MutatorsController, and that disabling it or destroying the controller takes the raise back.
 * Each test resets the engine loop and builds a mech object holding the controller, with an
 * ability object under it carrying SpeedBoost. The controller is injected and the mutators are
 * built before any frame runs, so the first frame's Start finds both in place.
 */
using Game.Mutator;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    [Collection("Engine")]
    public class MutatorTests
    {
        // An ability's mutator component, as NetworkAbility switches them: it raises a speed by a
        // percentage while it is enabled.
        private class SpeedBoost : BaseMutatorComponent
        {
            public float speed = 10f;
            public int percent = 20;

            public override void InitializeMutators()
            {
                // The apply step returns the ratio of new speed to old, and the revert step
                // divides by that same ratio. With speed 10 and percent 20 the tests expect 12, so
                // the factor is 1.2 and reverting brings the speed back to 10.
                mutators.Add(new Mutator(
                    () =>
                    {
                        float newSpeed = UtilsMutator.CalculateMutator(speed, percent);
                        // The factor is taken before speed is overwritten, because afterwards
                        // newSpeed / speed would always give 1.
                        float factor = newSpeed / speed;
                        speed = newSpeed;
                        return factor;
                    },
                    factor => speed /= factor));
            }
        }

        /// <summary>
        /// Parents the ability under the mech, then injects the controller and fills the mutator
        /// list before any frame has run.
        /// </summary>
        private static SpeedBoost MakeBoost(GameObject mech, out MutatorsController controller)
        {
            controller = mech.AddComponent<MutatorsController>();
            var boost = new GameObject("ability").AddComponent<SpeedBoost>();
            boost.transform.parent = mech.transform;
            boost.InjectController(controller);
            boost.InitializeMutators();
            return boost;
        }

        [Fact]
        public void AnEnabledComponentAppliesItsMutatorsOnceAndDisablingRevertsThem()
        {
            EngineLoop.Reset();
            MutatorsController controller;
            var boost = MakeBoost(new GameObject("mech"), out controller);

            // Enabled before injection: Start applies the state once the controller is there.
            EngineLoop.RunFrames(1, 0.02f);
            Assert.Equal(12f, boost.speed, 3);

            // Applying again while active changes nothing.
            controller.ApplyMutatorComponent(boost);
            Assert.Equal(12f, boost.speed, 3);

            // Disabling reverts at once, with no frame in between.
            boost.enabled = false;
            Assert.Equal(10f, boost.speed, 3);

            boost.enabled = true;
            Assert.Equal(12f, boost.speed, 3);
        }

        [Fact]
        public void DestroyingTheControllerRevertsWhatItApplied()
        {
            EngineLoop.Reset();
            MutatorsController controller;
            var boost = MakeBoost(new GameObject("mech"), out controller);
            EngineLoop.RunFrames(1, 0.02f);
            Assert.Equal(12f, boost.speed, 3);

            // Object.Destroy is deferred, so a frame is run before the speed is checked.
            Object.Destroy(controller);
            EngineLoop.RunFrames(1, 0.02f);

            Assert.Equal(10f, boost.speed, 3);
        }

        [Fact]
        public void AComponentWithoutAControllerChangesNothing()
        {
            EngineLoop.Reset();
            var boost = new GameObject("ability").AddComponent<SpeedBoost>();
            EngineLoop.RunFrames(1, 0.02f);
            boost.enabled = false;
            boost.enabled = true;

            Assert.Equal(10f, boost.speed, 3);
            // Without InjectController and InitializeMutators the mutator list is never created,
            // so toggling enabled has nothing to apply.
            Assert.Null(boost.mutators);
        }
    }
}
