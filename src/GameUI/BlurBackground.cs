/*
 * Fills a raw image with a screen capture taken when the object wakes. Without the core game UI,
 * Awake does nothing. Otherwise it allocates a screen-sized render texture, hides the image and
 * starts a capture whose callback assigns the texture and shows the image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class BlurBackground : MonoBehaviour
    {
        [SerializeField]
        private RawImage _image;

        private RenderTexture _renderTexture;

        private Coroutine _blurCoroutine;

        private void Awake()
        {
            if (Game.Core.MenuContext.CoreGameUI == null)
            {
                return;
            }
            _renderTexture = new RenderTexture(Screen.width, Screen.height, 0);
            _image.gameObject.SetActive(false);
            _blurCoroutine = Game.Core.ApplicationContext.CoroutineRunner.Start(Game.Core.MenuContext.CoreGameUI.UIRoot.FadeInOutController.CaptureScreen(SetTexture, _renderTexture, true));
        }

        private void OnDestroy()
        {
            // Both checks are needed because an early return from Awake leaves both the texture
            // and the coroutine unset.
            if (_renderTexture != null)
            {
                _renderTexture.Release();
            }

            if (_blurCoroutine != null)
            {
                Game.Core.ApplicationContext.CoroutineRunner.Stop(_blurCoroutine);
            }
        }

        private void SetTexture()
        {
            _image.texture = _renderTexture;
            _image.gameObject.SetActive(true);
        }
    }
}
