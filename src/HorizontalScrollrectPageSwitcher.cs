/*
 * Arrow button that jumps a horizontal ScrollRect one page left or right, with pages spread evenly
 * over normalized positions 0 to 1. It hides its arrow image at the end it points toward, or when
 * there is only one page.
 */
using UnityEngine;
using UnityEngine.UI;

public class HorizontalScrollrectPageSwitcher : HorizontalScrollrectPageWidget
{
    [SerializeField] private bool   _moveLeft;
    [SerializeField] private Button _button;

    private float _pageInterval;

    private Image ArrowImage
    {
        get
        {
            return _.GetComponent<Image>("#image");
        }
    }

    /// <summary>
    /// The listener is removed before it is added, so repeated calls leave a single handler. With
    /// one page or none, the arrow is hidden and the scroll rect is not bound. Example: 5 pages
    /// give an interval of 0.25.
    /// </summary>
    public override void SetPageCount(int pageCount, ScrollRect scrollRect)
    {
        SetRoot();

        if (pageCount > 1)
        {
            if (_button != null)
            {
                _button.onClick.RemoveListener(OnClick);
                _button.onClick.AddListener(OnClick);
            }

            _pageInterval = 1f / (pageCount - 1);
            base.SetPageCount(pageCount, scrollRect);
        }
        else
        {
            ArrowImage.gameObject.SetActive(false);
        }
    }

    private void OnClick()
    {
        if (CanShowArrow(ScrollRect.horizontalNormalizedPosition))
        {
            // Example with interval 0.25 at position 0.6: page n is 2, so right goes to 0.75 and
            // left to 0.25. The event is raised by hand so every listener sees the new position.
            var n = Mathf.FloorToInt(ScrollRect.horizontalNormalizedPosition / _pageInterval);
            var v = _moveLeft ? Mathf.Clamp((n - 1) * _pageInterval, 0, 1) : Mathf.Clamp((n + 1) * _pageInterval, 0, 1);
            ScrollRect.horizontalNormalizedPosition = v;
            ScrollRect.onValueChanged.Invoke(new Vector2(ScrollRect.horizontalNormalizedPosition, ScrollRect.verticalNormalizedPosition));
        }
    }

    private bool CanShowArrow(float horizontalPosition)
    {
        // Clamping treats overscroll past either end as that end. The left arrow shows when away
        // from 0, and the right arrow when away from 1.
        var t = Mathf.Clamp01(horizontalPosition);
        return _moveLeft ? t > float.Epsilon : 1f - t > float.Epsilon;
    }

    protected override void OnScrollValueChanged(Vector2 value)
    {
        if (ScrollRect == null || ArrowImage == null)
        {
            return;
        }

        ArrowImage.gameObject.SetActive(CanShowArrow(value.x));
    }
}
