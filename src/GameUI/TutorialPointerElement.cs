/*
 * Tutorial pointer that is placed over a target UI element and shows arrows on the sides the
 * target requests. Show reparents the pointer beside the target, copies the target's anchors,
 * centres itself on the target's rect and moves each assigned arrow to the matching edge. Hide
 * sets the hide flag on each animator and then destroys the object.
 */
using UnityEngine;

namespace GameUI
{
    public class TutorialPointerElement : MonoBehaviour
    {
        [SerializeField]
        private Animator[] _anim;
        [SerializeField]
        private RectTransform _arrowUp;
        [SerializeField]
        private RectTransform _arrowDown;
        [SerializeField]
        private RectTransform _arrowLeft;
        [SerializeField]
        private RectTransform _arrowRight;

        public void Hide()
        {
            for (int i = 0; i < _anim.Length; i++)
            {
                _anim[i].SetBool("hide", true);
            }
            Destroy(gameObject);
        }

        public void Show(TutorialTarget target)
        {
            RectTransform rt = target.GetComponent<RectTransform>();
            Transform tr = gameObject.GetComponent<Transform>();
            RectTransform rect = gameObject.GetComponent<RectTransform>();

            gameObject.SetActive(true);

            tr.SetParent(target.transform.parent);

            // Without a RectTransform on the target, the pointer is only reparented and shown, not
            // positioned.
            if (rt != null)
            {
                // Here height holds the rect's x size and width its y size; the offsets below use
                // them in that way.
                float height = rt.rect.size.x;
                float width = rt.rect.size.y;
                rect.anchorMin = rt.anchorMin;
                rect.anchorMax = rt.anchorMax;
                // Subtracting (pivot − 0.5) times the size moves from the target's pivot to its
                // centre; for example, pivot x 0 and x size 200 add 100 to x.
                rect.anchoredPosition = new Vector2(rt.anchoredPosition.x - (rt.pivot.x - 0.5f) * height
                        , rt.anchoredPosition.y - (rt.pivot.y - 0.5f) * width);

                if (_arrowUp != null)
                {
                    _arrowUp.gameObject.SetActive(target.up);
                    // Each arrow sits half the target's size from the centre, on the matching
                    // edge.
                    _arrowUp.anchoredPosition = new Vector2(0, width / 2);
                }
                if (_arrowDown != null)
                {
                    _arrowDown.gameObject.SetActive(target.down);
                    _arrowDown.anchoredPosition = new Vector2(0, -width / 2);
                }
                if (_arrowLeft != null)
                {
                    _arrowLeft.gameObject.SetActive(target.left);
                    _arrowLeft.anchoredPosition = new Vector2(-height / 2, 0);
                }
                if (_arrowRight != null)
                {
                    _arrowRight.gameObject.SetActive(target.right);
                    _arrowRight.anchoredPosition = new Vector2(height / 2, 0);
                }
            }
        }
    }
}
