/*
 * Base for renderers that produce a texture of fixed width and height. Subclasses supply a hash
 * key and the drawing. Render checks the cache under that key first. Only on a miss does it
 * allocate a render texture, let the subclass draw into it, store the result under the key and
 * hand it to the callback.
 */
using Game.Core;
using Scripts.Utils;
using UnityEngine;

namespace Game.Offers
{
    public abstract class ObjectRenderer : IRenderer
    {
        private readonly int _w;
        private readonly int _h;

        protected ObjectRenderer(int w, int h)
        {
            _w = w;
            _h = h;
        }

        protected abstract string CalculateImageHashKey();
        protected abstract void RenderTo(RenderTexture renderTexture, System.Action onFinish);

        public void Render(System.Action<Texture> callback)
        {
            var key = CalculateImageHashKey();
            var texture = ApplicationContext.RenderImageCacheService.GetRenderFromCache(key, _w, _h);
            if (texture != null)
            {
                callback.SafeInvoke<Texture>(texture);
            }
            else
            {
                // A fresh texture with a 16-bit depth buffer and ARGB32 color is made for each
                // cache miss.
                var renderTexture = new RenderTexture(_w, _h, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
                RenderTo(renderTexture, () =>
                {
                    ApplicationContext.RenderImageCacheService.SaveRenderToCache(key, renderTexture);
                    callback.SafeInvoke<Texture>(renderTexture);
                });
            }
        }
    }
}
