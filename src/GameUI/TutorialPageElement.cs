/*
 * One page marker in the tutorial progress bar. It shows done or pending through the alpha of its
 * image, or plays its Animation when marked done with animation.
 */
namespace GameUI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class TutorialPageElement : MonoBehaviour
    {
        [SerializeField]
        private Image _image;

        private const float CompleteImageAlpha = 0.6f;

        private const float ImageAlpha = 0.2f;

        /// <summary>
        /// Done without animation sets alpha 0.6 and pending sets 0.2. Done with animation only
        /// plays the attached Animation's default clip and does not touch the alpha here.
        /// </summary>
        public void SetState(bool isComplete, bool withAnimation = false)
        {
            Animation animation = GetComponent<Animation>();
            if (isComplete)
            {
                if (!withAnimation)
                {
                    var color = _image.color;
                    color.a = CompleteImageAlpha;
                    _image.color = color;
                }
                else
                {
                    animation.Play();
                }
            }
            else
            {
                var color = _image.color;
                color.a = ImageAlpha;
                _image.color = color;
            }
        }
    }
}
