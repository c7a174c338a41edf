/*
 * Resizes its own RectTransform so the sprite covers the whole container while keeping the
 * sprite's aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Inbox.UI
{
    [RequireComponent(typeof(Image))]
    public class NewsSlideBackground : MonoBehaviour
    {
        [SerializeField] private RectTransform _container;

        public void SetSprite(Sprite sprite)
        {
            GetComponent<Image>().sprite = sprite;
            Resize();
        }

        public void Resize()
        {
            Image image = GetComponent<Image>();
            if (image == null || image.sprite == null)
            {
                return;
            }

            float bw = _container.rect.size.x;
            float bh = _container.rect.size.y;
            float iw = image.sprite.rect.size.x;
            float ih = image.sprite.rect.size.y;

            // Skips zero sizes, which would otherwise divide by zero in the ratios below.
            if (bw == 0.0f || bh == 0.0f || iw == 0.0f || ih == 0.0f)
            {
                return;
            }

            // A container 400x200 with a 100x100 sprite gives 2 ≥ 1, so the result is 400x400 and
            // overflows vertically. A container 200x400 gives 0.5 < 1, so the result is 400x400
            // and overflows horizontally.
            if (bw / bh >= iw / ih)
            {
                ih = ih * bw / iw;
                iw = bw;
            }
            else
            {
                iw = iw * bh / ih;
                ih = bh;
            }

            GetComponent<RectTransform>().sizeDelta = new Vector2(iw, ih);
        }
    }
}
