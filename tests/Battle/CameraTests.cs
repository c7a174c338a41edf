/*
 * Checks two things. CameraFrustum keeps four planes that bound what the camera sees, plus a
 * field-of-view factor that changes with zoom. CameraShake moves the camera less the farther the
 * shake is, and its offset dies out over later frames.
 */
using Game.Camera;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    [Collection("Engine")]
    public class CameraTests
    {
        private static UnityEngine.Camera MakeCamera(float fieldOfView)
        {
            var camera = new GameObject("camera").AddComponent<UnityEngine.Camera>();
            camera.fieldOfView = fieldOfView;
            // With aspect 1 the horizontal field of view equals the vertical one, so the side
            // planes open as wide as the top and bottom ones.
            camera.aspect = 1f;
            return camera;
        }

        [Fact]
        public void TheFrustumHoldsWhatIsInViewAndFoldsTheFieldOfViewIntoDistance()
        {
            EngineLoop.Reset();
            var camera = MakeCamera(60f);
            var frustum = camera.gameObject.AddComponent<CameraFrustum>();
            frustum.Start();

            var ahead = new Vector3(0f, 0f, 10f);
            var behind = new Vector3(0f, 0f, -10f);
            var farLeft = new Vector3(-20f, 0f, 10f);

            // A point inside gives a positive distance to every plane. farLeft lies about 63° off
            // the view axis (atan of 20 over 10), outside the 30° half-angle. So it is behind the
            // left plane but in front of the right one.
            Assert.True(frustum.leftFrustumPlane.GetDistanceToPoint(ahead) > 0f);
            Assert.True(frustum.rightFrustumPlane.GetDistanceToPoint(ahead) > 0f);
            Assert.True(frustum.topFrustumPlane.GetDistanceToPoint(ahead) > 0f);
            Assert.True(frustum.bottomFrustumPlane.GetDistanceToPoint(ahead) > 0f);
            Assert.True(frustum.leftFrustumPlane.GetDistanceToPoint(behind) < 0f);
            Assert.True(frustum.leftFrustumPlane.GetDistanceToPoint(farLeft) < 0f);
            Assert.True(frustum.rightFrustumPlane.GetDistanceToPoint(farLeft) > 0f);
            Assert.Equal(1f, frustum.sqFovFactor, 3);

            // Zooming in makes everything count as nearer.
            camera.fieldOfView = 30f;
            EngineLoop.RunFrames(1, 0.02f);
            // Halving the field of view to 30° takes the squared factor below one half.
            Assert.True(frustum.sqFovFactor < 0.5f);
            Assert.True(frustum.fovScaledCameraDirection.z < 1f);
        }

        [Fact]
        public void AShakeMovesTheCameraByLessFartherAwayAndDiesOut()
        {
            EngineLoop.Reset();
            var camera = MakeCamera(60f);
            camera.gameObject.AddComponent<CameraShake>();
            EngineLoop.RunFrames(1, 0.02f);

            // Beyond its reach a shake does nothing.
            CameraShake.ShakeIfExist(1f, 0.5f, new Vector3(0f, 0f, 500f));
            EngineLoop.RunFrames(1, 0.02f);
            Assert.Equal(Vector3.zero, camera.transform.localPosition);

            CameraShake.ShakeIfExist(1f, 0.5f, Vector3.zero);
            EngineLoop.RunFrames(1, 0.02f);
            Assert.NotEqual(Vector3.zero, camera.transform.localPosition);
            Assert.True(camera.transform.localPosition.magnitude <= 1f);

            // 30 more frames of 0.02 s add 0.6 s, after which the offset is under 1e-4.
            EngineLoop.RunFrames(30, 0.02f);
            Assert.True(camera.transform.localPosition.magnitude < 1e-4f);
        }
    }
}
