/*
 * A scroll list that rolls like a slot reel to a chosen element of a repeating sequence.
 * ScrollToElement picks a target data position a few full cycles ahead, a random stop offset
 * inside the element and a random braking range, then flags the roll as playing. Each Update moves
 * the content at InitialSpeed until the remaining distance falls inside the braking range, then
 * scales the speed by StopCurve, recomputing the remaining distance after every step. Within 1
 * unit of the target it stops and passes the element showing the target data index to
 * RollFinished.
 */
using UnityEngine;
using System;
using GameUI;
using Scripts.Utils;

public class CycledRollList : DynamicScrollableList
{
    public Action<BaseListElement> RollFinished;
    /// <summary>
    /// Signed distance still to scroll; CalculateRangeToScroll recomputes it on each playing frame.
    /// </summary>
    private float _rangeToScroll;
    private int _targetDataPos;
    private int _elementIndex;
    private float _randomShift;
    private bool _isPlaying;
    private float _rangeToApplyCurve;

    public void Stop()
    {
        _isPlaying = false;
    }

    /// <summary>
    /// The curve-scaled speed factor while braking, otherwise float.Epsilon.
    /// </summary>
    public float Speed
    {
        get
        {
            if(Mathf.Abs(_rangeToScroll) < _rangeToApplyCurve && Mathf.Abs(_rangeToScroll) > 1f)
                return EvaluatedSpeed;
            return float.Epsilon;
        }
    }

    private float EvaluatedSpeed
    {
        get
        {
            // The curve input runs from 0, when the remaining distance first enters the braking
            // range, up to nearly 1 at the stop; for example, a range of 200 with 50 left gives
            // 0.75.
            return ((CycledRollListData)_dynListData).StopCurve.Evaluate((_rangeToApplyCurve - Mathf.Abs(_rangeToScroll)) / _rangeToApplyCurve);
        }
    }

    public override void Update()
    {
        if (_isPlaying)
        {
            if (Mathf.Abs(_rangeToScroll) > _rangeToApplyCurve)
            {
                // Clamping to the remaining distance keeps a long frame from scrolling past the
                // target.
                float dx = Mathf.Sign(_rangeToScroll) * Mathf.Clamp(Time.deltaTime * ((CycledRollListData)_dynListData).InitialSpeed, 0, Mathf.Abs(_rangeToScroll));
                if (horizontal)
                {
                    content.anchoredPosition = new Vector2(content.anchoredPosition.x - dx, content.anchoredPosition.y);
                }
                else
                {
                    content.anchoredPosition = new Vector2(content.anchoredPosition.x, content.anchoredPosition.y + dx);
                }
            }
            else if (Mathf.Abs(_rangeToScroll) > 1f)
            {
                float dx = Mathf.Sign(_rangeToScroll) * Mathf.Clamp(Time.deltaTime * EvaluatedSpeed * ((CycledRollListData)_dynListData).InitialSpeed, 0, Mathf.Abs(_rangeToScroll));
                if (horizontal)
                {
                    content.anchoredPosition = new Vector2(content.anchoredPosition.x - dx, content.anchoredPosition.y);
                }
                else
                {
                    content.anchoredPosition = new Vector2(content.anchoredPosition.x, content.anchoredPosition.y + dx);
                }
            }
            else
            {
                _isPlaying = false;
                // Looks up the visible element bound to the target data index, falling back to the
                // first element in use.
                BaseListElement defaultElement = ElementsPrefabsUsed.Find(el => el.ElementData.index == _targetDataPos);
                if (defaultElement == null)
                {
                    defaultElement = ElementsPrefabsUsed[0];
                }
                RollFinished.SafeInvoke(defaultElement);
            }
            CalculateRangeToScroll();
        }
        base.Update();
    }

    public void ScrollToElement(Action<BaseListElement> onFinished, int elementsCount, int elementIndex)
    {
        CycledRollListData dynListData = (CycledRollListData)_dynListData;
        if (horizontal)
        {
            // The stop offset stays clear of both element edges; with the default 0.1 and a
            // 100-unit element it falls between 10 and 90.
            _randomShift = UnityEngine.Random.Range(ElementSize.x * dynListData.RollStopSpacingPercentOfelementSize, ElementSize.x * (1f - dynListData.RollStopSpacingPercentOfelementSize));
        }
        else
        {
            _randomShift = UnityEngine.Random.Range(ElementSize.y * dynListData.RollStopSpacingPercentOfelementSize, ElementSize.y * (1f - dynListData.RollStopSpacingPercentOfelementSize));
        }
        _isPlaying = true;
        _elementIndex = elementIndex;
        // Finds the next occurrence of elementIndex after the current element. For example, with 5
        // elements and current 12, elementIndex 3 gives 2*5+3=13, while elementIndex 1 or 2 gives
        // 3*5+index, which is in the following cycle.
        _targetDataPos = (GetCurrentScrollElement() / elementsCount + (elementIndex <= GetCurrentScrollElement() % elementsCount ? 1 : 0)) * elementsCount + elementIndex;
        // The int overload of Random.Range excludes the maximum, so the defaults 2 and 4 add 2 or
        // 3 extra full cycles.
        _targetDataPos += elementsCount * UnityEngine.Random.Range(dynListData.RollOverCountMin, dynListData.RollOverCountMax);
        _rangeToApplyCurve = UnityEngine.Random.Range(dynListData.RangeToApplyCurve.x, dynListData.RangeToApplyCurve.y);
        RollFinished = onFinished;
        CalculateRangeToScroll();
    }

    private void CalculateRangeToScroll()
    {
        // The current scroll offset in content units: data position times element size, adjusted
        // by the content's anchored position (x subtracted, y added).
        Vector2 curScrollPos = _currentDataPosition * ElementSize;
        curScrollPos.x -= ((RectTransform)content.transform).anchoredPosition.x;
        curScrollPos.y += ((RectTransform)content.transform).anchoredPosition.y;
        Vector2 selectedPos = _targetDataPos * ElementSize;
        // The distance from the current offset to where the target must sit so it stops at
        // StopPosRightAnchorPercents percent of the viewport plus the random shift; the horizontal
        // case also subtracts the content width.
        if (horizontal)
            _rangeToScroll = selectedPos.x - curScrollPos.x - content.rect.size.x + _rectSize.x * ((CycledRollListData)_dynListData).StopPosRightAnchorPercents * 0.01f + _randomShift;
        else
            _rangeToScroll = selectedPos.y - curScrollPos.y - _rectSize.y * ((CycledRollListData)_dynListData).StopPosRightAnchorPercents * 0.01f + _randomShift;
    }

    /// <summary>
    /// Data index of the element at the stop anchor: _currentDataPosition plus the rounded-up
    /// number of element sizes covered by the content offset and the anchor offset, with one extra
    /// element width added when horizontal.
    /// </summary>
    public int GetCurrentScrollElement()
    {
        int scrollPos = 0;
        if (horizontal)
        {
            scrollPos = _currentDataPosition + Mathf.CeilToInt((((RectTransform)content.transform).anchoredPosition.x + ElementSize.x + _rectSize.x * ((CycledRollListData)_dynListData).StopPosRightAnchorPercents * 0.01f) / ElementSize.x);
        }
        else
        {
            scrollPos = _currentDataPosition + Mathf.CeilToInt((((RectTransform)content.transform).anchoredPosition.y + _rectSize.y * ((CycledRollListData)_dynListData).StopPosRightAnchorPercents * 0.01f) / ElementSize.y);
        }
        return scrollPos;
    }
}

public class CycledRollListData : DynamicScrollableListData
{
    public AnimationCurve StopCurve;
    public Vector2 RangeToApplyCurve;
    public float InitialSpeed;
    /// <summary>
    /// A percentage of the viewport; it is multiplied by 0.01 where used.
    /// </summary>
    public float StopPosRightAnchorPercents = 50f;
    public float RollStopSpacingPercentOfelementSize = 0.1f;
    public int RollOverCountMin = 2, RollOverCountMax = 4;
}
