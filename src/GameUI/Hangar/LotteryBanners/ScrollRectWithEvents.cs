/*
 * ScrollRect that reports left-button drag start and end as signals and can tween its horizontal
 * normalized position over a given time. MoveTo records the start and end positions, and
 * LateUpdate advances a linear interpolation each frame after the base update. The tween runs
 * until it completes or StopAnimation is called.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameUI.Hangar.LotteryBanners {
  public class ScrollRectWithEvents : ScrollRect {
    public readonly Signal OnDragStart = new Signal();
    public readonly Signal OnDragEnd = new Signal();

    private float _startHorizontalNormalizedPosition;
    private float _endHorizontalNormalizedPosition;
    private float _totalAnimationTime;
    private float _deltaTime;
    private bool _shouldAnimate;

    public void MoveTo(float endHorizontalNormalizedPosition, float animationTime) {
      _deltaTime = 0;
      _totalAnimationTime = animationTime;
      _startHorizontalNormalizedPosition = horizontalNormalizedPosition;
      _endHorizontalNormalizedPosition = endHorizontalNormalizedPosition;
      _shouldAnimate = true;
    }

    public void StopAnimation() {
      _shouldAnimate = false;
    }

    public override void OnBeginDrag(PointerEventData eventData) {
      base.OnBeginDrag(eventData);

      // Only left-button drags on an active component raise OnDragStart.
      if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) {
        return;
      }

      OnDragStart.Dispatch();
    }

    public override void OnEndDrag(PointerEventData eventData) {
      base.OnEndDrag(eventData);
      if (eventData.button != PointerEventData.InputButton.Left) {
        return;
      }

      OnDragEnd.Dispatch();
    }

    protected override void LateUpdate() {
      base.LateUpdate();

      if (_shouldAnimate) {
        _deltaTime += Time.deltaTime;
        // Progress is clamped at 1. Example: 0.5s into a 1s move from 0 to 1, the position is 0.5.
        var t = Mathf.Min(_deltaTime / _totalAnimationTime, 1);
        horizontalNormalizedPosition = Mathf.Lerp(_startHorizontalNormalizedPosition, _endHorizontalNormalizedPosition, t);

        var animationCompleted = t >= 1f;
        if (animationCompleted) {
          StopAnimation();
        }
      }
    }
  }
}
