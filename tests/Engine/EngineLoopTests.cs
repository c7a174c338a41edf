/*
 * Runs two engine-driven components through EngineLoop. ActivateGameObjectAfterInterval uses a
 * coroutine to switch its targets on after a serialized interval and switches them off again when
 * disabled. LookAtCam turns to follow its camera. Serialize writes private fields by reflection
 * while the holder is still inactive.
 */
using System.Reflection;
using Game.Utils;
using UnityEngine;
using Xunit;

namespace Tests.Engine
{
    public class EngineLoopTests
    {
        // Sets a serialized field the way a scene or prefab would hand it to the component.
        private static void Serialize(object target, string field, object value)
        {
            // The name must match a private instance field; otherwise GetField returns null and
            // SetValue throws.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        [Fact]
        public void ActivatorsCoroutineRunsToTheEndAfterItsIntervalAndStopsWhenDisabled()
        {
            EngineLoop.Reset();
            var holder = new GameObject("holder");
            // Both objects start inactive, so the activator only begins once its fields are set
            // and the holder is switched on.
            holder.SetActive(false);
            var target = new GameObject("target");
            target.SetActive(false);
            var activator = holder.AddComponent<ActivateGameObjectAfterInterval>();
            Serialize(activator, "_interval", 0.5f);
            // The array also holds a null entry, which the run has to get past.
            Serialize(activator, "_gameObjects", new[] { target, null });

            holder.SetActive(true);
            // Ten 0.04 s frames make 0.4 s, short of the 0.5 s interval; the next five reach 0.6
            // s.
            EngineLoop.RunFrames(10, 0.04f);
            Assert.False(target.activeSelf);
            EngineLoop.RunFrames(5, 0.04f);
            Assert.True(target.activeSelf);

            // Disabling deactivates the targets; a second run is cut short by disabling again.
            activator.enabled = false;
            Assert.False(target.activeSelf);
            activator.enabled = true;
            EngineLoop.RunFrames(5, 0.04f);
            // Deactivating the holder partway through the interval stops the run, so even 0.8 s
            // later the target stays off.
            holder.SetActive(false);
            EngineLoop.RunFrames(20, 0.04f);
            Assert.False(target.activeSelf);

            // Only the component is disabled before the interval ends, its object stays active.
            holder.SetActive(true);
            EngineLoop.RunFrames(5, 0.04f);
            activator.enabled = false;
            EngineLoop.RunFrames(20, 0.04f);
            Assert.False(target.activeSelf);
        }

        [Fact]
        public void BillboardStartsBeforeItsFirstUpdateAndFacesAlongTheCamera()
        {
            EngineLoop.Reset();
            var cameraObject = new GameObject("camera");
            var camera = cameraObject.AddComponent<Camera>();
            cameraObject.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            var billboard = new GameObject("billboard").AddComponent<LookAtCam>();
            billboard.camera = camera;
            Assert.Equal(Vector3.forward, billboard.transform.forward);

            EngineLoop.Step();
            // A camera yawed 90° looks along +x. The billboard's forward ends up opposite it,
            // along -x, within 1e-4 of float error.
            Assert.True(Vector3.Distance(Vector3.left, billboard.transform.forward) < 1e-4f);

            cameraObject.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            EngineLoop.Step();
            // Yawed 180°, the camera looks along -z, so the billboard turns to +z.
            Assert.True(Vector3.Distance(Vector3.forward, billboard.transform.forward) < 1e-4f);
        }
    }
}
