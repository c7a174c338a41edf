/*
 * Tests for the shadow code: a frame-by-frame cascade selector, 2D hull and line helpers, a fit of
 * points onto the unit cube, and a ShadowsRenderer reacting to quality-change mail. The renderer
 * tests build the renderer through Shadows and then call MailReceived with mail from Cascades.
 * They read global state afterwards: the camera rects and Unity's global shader keywords.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    [Collection("Engine")]
    public class ShadowMathTests
    {
        [Fact]
        public void CascadesAreSpreadOverFramesLongestWaitingFirst()
        {
            // The assertions below pick cascade 0 (second argument -1) on every frame, while
            // cascades 1 and 2 (argument 2) take turns.
            var cascades = new List<CascadeSettings>
            {
                new CascadeSettings(0, -1),
                new CascadeSettings(1, 2),
                new CascadeSettings(2, 2)
            };
            var selector = new CascadeSelector(2, cascades);
            var chosen = new List<CascadeSettings>();

            // The call refills chosen rather than appending to it, since each assertion compares
            // the whole list. It returns the number picked.
            Assert.Equal(2, selector.GetCascades(1, chosen));
            Assert.Equal(new[] { 0, 1 }, chosen.ConvertAll(c => c.Number));

            // Cascade 2 has waited longest; cascade 0 is due every frame; 1 is not due yet.
            Assert.Equal(2, selector.GetCascades(2, chosen));
            Assert.Equal(new[] { 2, 0 }, chosen.ConvertAll(c => c.Number));

            // On frame 3, cascade 1 is picked again and cascade 2, just drawn on frame 2, is not.
            Assert.Equal(2, selector.GetCascades(3, chosen));
            Assert.Equal(new[] { 1, 0 }, chosen.ConvertAll(c => c.Number));

            selector.Reset();
            var all = new CascadeSelector(-1, cascades);
            Assert.Equal(3, all.GetCascades(4, chosen));
        }

        [Fact]
        public void TheHullAreaIgnoresInnerPointsAndLinesCrossWhereTheyMeet()
        {
            var points = new List<Vector2>
            {
                new Vector2(0f, 0f), new Vector2(2f, 0f), new Vector2(2f, 2f), new Vector2(0f, 2f), new Vector2(1f, 1f)
            };
            // The corners of a 2×2 square give area 4, and the inner point (1,1) adds nothing. The
            // check uses three decimal places.
            Assert.Equal(4f, Convexhull2D.area(points), 3);
            // Two points enclose nothing, so the area is 0.
            Assert.Equal(0f, Convexhull2D.area(new List<Vector2> { Vector2.zero, Vector2.one }));
            // Zero, then right, then up is a counter-clockwise turn, so the result is positive.
            Assert.True(Convexhull2D.ccw(Vector2.zero, Vector2.right, Vector2.up) > 0f);

            var diagonal = new Line2D(Vector2.zero, new Vector2(1f, 1f));
            // The perpendicular to y = x through (2,0) is the set of points (2−t, t). It meets y =
            // x at t = 1, giving (1,1).
            var across = diagonal.ortho().parallel(new Vector2(2f, 0f));
            var crossing = Vector2.zero;
            Assert.True(Line2D.intersect(ref crossing, diagonal, across));
            Assert.Equal(1f, crossing.x, 3);
            Assert.Equal(1f, crossing.y, 3);
            // A line parallel to the diagonal never meets it, so intersect returns false.
            Assert.False(Line2D.intersect(ref crossing, diagonal, diagonal.parallel(Vector2.right)));

            var candidates = new List<Vector2> { new Vector2(1f, 1f), new Vector2(5f, -5f), new Vector2(0f, 2f) };
            // The distances to y = x are 0 for (1,1), about 7.07 for (5,−5) and about 1.41 for
            // (0,2). The farthest point wins.
            Assert.Equal(new Vector2(5f, -5f), diagonal.maxPointToLine(candidates));
        }

        // Points whose coordinates keep falling still span the fit: the first lands on the cube's
        // upper faces, the last on its lower ones (z is flipped by the fit).
        [Fact]
        public void TheShadowFitMapsFallingPointsOntoTheUnitCube()
        {
            var points = new List<Vector3> { new Vector3(4f, 3f, 2f), new Vector3(2f, 1f, 0f), new Vector3(0f, -1f, -2f) };
            Matrix4x4 fit = UniformMath.transformToUnitCube(Matrix4x4.identity, ref points);

            Vector3 first = UniformMath.mulHomogenPoint(fit, points[0]);
            Vector3 last = UniformMath.mulHomogenPoint(fit, points[2]);
            Assert.Equal(new[] { 1f, 1f, -1f }, new[] { first.x, first.y, first.z });
            Assert.Equal(new[] { -1f, -1f, 1f }, new[] { last.x, last.y, last.z });
        }

        // A shadow renderer as its prefab holds it, with a camera, a shader, a bias and a split per
        // cascade for up to four.
        private static ShadowsRenderer Shadows(bool useAtlas, List<Camera> cameras)
        {
            EngineLoop.Reset();
            var holder = new GameObject("shadows");
            // The object is made inactive first, so the renderer's fields and cameras are set
            // before Unity runs its Awake or OnEnable.
            holder.SetActive(false);
            var renderer = holder.AddComponent<ShadowsRenderer>();
            renderer.useAtlas = useAtlas;
            for (int i = 0; i < 4; i++)
            {
                cameras.Add(new GameObject("cascade" + (i + 1)).AddComponent<Camera>());
                renderer.Shaders.Add(null);
                renderer.shadowBias.Add(Vector4.zero);
                renderer.splitPercentage.Add(Vector4.zero);
            }
            // The four cameras are assigned to the renderer's _Cameras field by that name.
            Host.GameHost.Set(renderer, "_Cameras", cameras);
            return renderer;
        }

        private static Game.LOD.QualityChangedMail Cascades(int count)
        {
            // Every test asks for the shadow maps to be enabled, with four zero texture sizes.
            return new Game.LOD.QualityChangedMail(new Game.LOD.ShadowsProperties { enabled = true, cascadesCount = count, ShadowTexturesSize = new List<int> { 0, 0, 0, 0 } });
        }

        // Four cascades in the atlas each draw to a quarter of it.
        [Fact]
        public void FourCascadesInTheAtlasEachTakeAQuarterOfIt()
        {
            var cameras = new List<Camera>();
            Shadows(true, cameras).MailReceived(Cascades(4));

            var quarters = cameras.ConvertAll(camera => camera.rect);
            Assert.True(quarters.TrueForAll(rect => rect.width == 0.5f && rect.height == 0.5f), string.Join(", ", quarters));
            // Four distinct half-by-half rects means each cascade has its own quarter of the
            // atlas.
            Assert.Equal(4, new HashSet<Rect>(quarters).Count);
        }

        // Going down from four cascades to three leaves only the three cascades' shaders on.
        [Fact]
        public void FewerCascadesAfterFourTurnTheFourCascadesShadersOff()
        {
            var shadows = Shadows(false, new List<Camera>());
            shadows.MailReceived(Cascades(4));
            // Shader keywords are global, so each check reads state set by this renderer's mail.
            Assert.True(Shader.IsKeywordEnabled("FOUR_CASCADE"));

            shadows.MailReceived(Cascades(3));

            Assert.True(Shader.IsKeywordEnabled("THREE_CASCADE"));
            Assert.False(Shader.IsKeywordEnabled("FOUR_CASCADE"));
        }
    }
}
