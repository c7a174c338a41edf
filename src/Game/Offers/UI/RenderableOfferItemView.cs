/*
 * Base for offer item views whose picture is rendered at runtime. Subclasses supply an IRenderer
 * for a pixel size, and this class queues it on the menu render task manager. It shows a loading
 * view until the texture arrives and cancels any outstanding task on re-render or destruction.
 */
using Game.Core;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Offers.UI
{
    public abstract class RenderableOfferItemView<M> : View<M> where M : class, IOfferItem
    {
        [SerializeField] private RawImage _image;
        [SerializeField] private GameObject _loadingView;
        private RenderTaskManager.RenderTask _renderTask;

        /// <summary>
        /// Receives the image's on-screen size rounded up, for example 120.3 by 80 becomes 121 by
        /// 80.
        /// </summary>
        protected abstract IRenderer CreateRenderer(int w, int h);

        private void SetupRenderTask(int w, int h)
        {
            // Cancels any unfinished task first, so only the latest request is kept in
            // _renderTask.
            if (_renderTask != null)
            {
                _renderTask.Cancel();
            }

            _loadingView.SetActive(true);
            _renderTask = MenuContext.RenderTaskManager.Render(CreateRenderer(w, h), OnRenderFinished);
        }

        private void SetTexture(Texture texture)
        {
            _image.texture = texture;
            // A clear color hides the RawImage while it has no texture, instead of letting it draw
            // a plain white rectangle.
            _image.color = texture != null ? Color.white : Color.clear;
        }

        protected override void Startup()
        {
            base.Startup();
            _image.color = Color.clear;
        }

        protected override void Cleanup()
        {
            if (_renderTask != null)
            {
                _renderTask.Cancel();
            }
            _renderTask = null;
            base.Cleanup();
        }

        protected override void OnShow()
        {
            base.OnShow();
            if (!ModelChanged) return;

            // The old picture is cleared before a new render starts; with a null model no render
            // is requested and the loading view keeps its current state.
            SetTexture(null);
            if (_model != null)
            {
                var sizeInPoints = _image.GetScreenSize();
                SetupRenderTask(Mathf.CeilToInt(sizeInPoints.x), Mathf.CeilToInt(sizeInPoints.y));
            }
        }

        private void OnRenderFinished(Texture renderTexture)
        {
            SetTexture(renderTexture);
            _loadingView.SetActive(false);
            // Cleared so Cleanup and the next SetupRenderTask do not cancel a task that has
            // already finished.
            _renderTask = null;
        }
    }
}
