/*
 * Base for widgets that follow a ScrollRect's scroll position. SetPageCount moves the
 * value-changed handler from any earlier rect to the new one, then calls it with zero so the
 * widget starts in its leftmost state.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class HorizontalScrollrectPageWidget : MVCS.View.Widget
{
    protected ScrollRect ScrollRect;

    public virtual void SetPageCount(int pageCount, ScrollRect scrollRect)
    {
        SetRoot();

        if (ScrollRect != null)
        {
            ScrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);
        }

        ScrollRect = scrollRect;
        ScrollRect.onValueChanged.AddListener(OnScrollValueChanged);

        OnScrollValueChanged(Vector2.zero);
    }

    protected abstract void OnScrollValueChanged(Vector2 value);
}
