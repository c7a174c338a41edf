/*
 * Scales a graphic's rect size by its canvas scale factor, so 100×50 at factor 2 gives 200×100.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Utils {
    public static class GraphicExtensions {
        public static Vector2 GetScreenSize(this Graphic graphic) {
            var canvas = graphic.canvas;
            return graphic.GetPixelAdjustedRect().size * canvas.scaleFactor;
        }
    }
}
