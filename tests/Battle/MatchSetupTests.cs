/*
 * Checks that the spawn preset and capture zone indices come from the match id alone, so every
 * client derives the same ones. Also checks that CameraShadows hands its camera to a shadow
 * collector only while it is enabled.
 */
using Game.Shadows;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    [Collection("Engine")]
    public class MatchSetupTests
    {
        [Fact]
        public void EveryClientPicksTheSameSpawnPresetAndZoneFromTheMatchId()
        {
            for (int i = 0; i < 50; i++)
            {
                string matchId = "match-" + i;
                int preset = MatchIdUtils.SpawnPointPresetIndex(matchId, 3);
                int zone = MatchIdUtils.CaptureZoneIndex(matchId, 5);

                Assert.InRange(preset, 0, 2);
                Assert.InRange(zone, 0, 4);
                // string.Copy gives another instance with the same characters, so an equal index
                // shows the result depends on the content, not on the reference.
                Assert.Equal(preset, MatchIdUtils.SpawnPointPresetIndex(string.Copy(matchId), 3));
                Assert.Equal(zone, MatchIdUtils.CaptureZoneIndex(string.Copy(matchId), 5));
            }

            // The ids spread over the presets rather than all landing on one.
            var seen = new bool[3];
            for (int i = 0; i < 50; i++)
                seen[MatchIdUtils.SpawnPointPresetIndex("match-" + i, 3)] = true;
            Assert.All(seen, Assert.True);
        }

        [Fact]
        public void CameraShadowsCollectForTheirCameraWhileEnabled()
        {
            EngineLoop.Reset();
            var sun = new GameObject("sun");
            var light = sun.AddComponent<Light>();
            var collector = sun.AddComponent<ShadowCollector>();
            var camera = new GameObject("camera").AddComponent<UnityEngine.Camera>();
            var shadows = camera.gameObject.AddComponent<CameraShadows>();
            shadows.defaultShadowCollector = collector;

            EngineLoop.RunFrames(1, 0.02f);
            // After a frame the collector has the camera, and its light is the one on its own
            // object.
            Assert.Same(camera, collector.viewCamera);
            Assert.Same(light, collector.shadowLight);

            shadows.enabled = false;
            // Disabling clears the camera at once, with no frame needed.
            Assert.Null(collector.viewCamera);

            shadows.enabled = true;
            Assert.Same(camera, collector.viewCamera);
        }
    }
}
