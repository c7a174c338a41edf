/*
 * Fits a canvas to the frame its world camera renders, every frame and also in edit mode. It sizes
 * the RectTransform to the camera's target texture, or to the screen when there is none. It then
 * scales the canvas uniformly so that its height matches the camera's orthographic view height.
 */
using UnityEngine;

namespace Game.Snapshot
{
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    [RequireComponent(typeof(Canvas))]
    [RequireComponent(typeof(RectTransform))]
    public class SnapshotCanvasScaler : MonoBehaviour
    {
        private Canvas _canvas;
        private RectTransform _transform;

        private void Awake()
        {
            _canvas = GetComponent<Canvas>();
            _transform = GetComponent<RectTransform>();
        }

        private void Update()
        {
            UnityEngine.Camera cam = _canvas.worldCamera;
            // Without a world camera, nothing is resized or scaled.
            if (cam != null)
            {
                Vector2 realSize;
                realSize.x = Screen.width;
                realSize.y = Screen.height;

                RenderTexture renderTexture = cam.targetTexture;
                int width = renderTexture != null ? renderTexture.width : (int)realSize.x;
                int height = renderTexture != null ? renderTexture.height : (int)realSize.y;

                _transform.sizeDelta = new Vector2(width, height);

                // The orthographic view is 2 * orthographicSize world units tall; for example, a
                // height of 1080 and a size of 5 give a scale of 10/1080, about 0.00926.
                float scale = 1f / _transform.rect.height * (2 * cam.orthographicSize);

                _canvas.transform.localScale = new Vector3(scale, scale, 1f);
            }
        }
    }
}
