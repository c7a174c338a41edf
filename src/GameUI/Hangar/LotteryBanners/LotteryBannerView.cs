/*
 * Horizontal banner carousel that rotates on its own and snaps into place after manual drags.
 * Containers go to the data group, whose renderers forward clicks through OnContainerSelect. With
 * more than one banner, a wait coroutine pauses for _rotationTime, then a swap coroutine scrolls
 * to the next index and restarts the wait, forming a loop. Dragging stops the loop, and releasing
 * snaps to the index under the offset and resumes it. Each frame the banner under the offset
 * drives the countdown timer and its expired marker.
 */
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client.Message.Gacha;
using MVCS.View.Gacha.Lottery.Widgets;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Hangar.LotteryBanners {
  public class LotteryBannerView : UnityView {
    public readonly Signal<GachaContainerSettings> OnContainerSelect = new Signal<GachaContainerSettings>();

    [SerializeField] private float _rotationTime = 1;
    [SerializeField] private float _animationTime = 1;
    [SerializeField] private float _tweakAnimationTime = 0.3f;

    /// <summary>
    /// Link root for child lookups, bound to this transform in OnRegister before any lookup.
    /// </summary>
    private LinkNode _ = new LinkNode();
    private TextLinks _timer;

    private ScrollRectWithEvents _scroll;
    private LotteryBanerDataGroup _dataGroup;
    private FadeInOutAnimation _visibilityAnimation;
    private CanvasGroup _alphaComponent;

    private Coroutine _waitCoroutine;
    private Coroutine _animationCoroutine;
    /// <summary>
    /// Counter fed to PingPong to choose the next auto-rotation target; a drag resets it to the
    /// index dragged to.
    /// </summary>
    private int _animationIndex;

    protected override void OnRegister() {
      _.SetRoot(transform);

      _alphaComponent = _.GetGameObject("#container").GetComponentInChildren<CanvasGroup>();
      _dataGroup = _.RequireLinks<LotteryBanerDataGroup>("#container#scroll-rect#bannersGroup");
      _scroll = _.GetComponent<ScrollRectWithEvents>("#container#scroll-rect");
      _timer = _.RequireLinks<TextLinks>("#container#timer");
      _visibilityAnimation = _.RequireLinks<FadeInOutAnimation>("#container");

      _scroll.OnDragStart.MapListener(StopAnimationRoutines).DisposeWith(this);
      _scroll.OnDragEnd.MapListener(StopDragHandler).DisposeWith(this);
      _dataGroup.SetupItem(SetupItemRenderer);
      base.OnRegister();
    }

    protected override void OnRemove() {
      base.OnRemove();
      StopAnimationRoutines();
      this.DisposeBy();
    }

    private void StopDragHandler() {
      // Snapping needs at least two items, since DoStartDrag divides by the item count minus one.
      if (_dataGroup.Items.Count > 1) {
        var index = CalcCurrentIndex();
        _animationIndex = index;
        _animationCoroutine = StartCoroutine(DoStartDrag(index, _tweakAnimationTime));
      }
    }

    private void Update() {
      var index = CalcCurrentIndex();
      var renderer = _dataGroup.Items.GetSafe(index);
      var time = renderer.May(x => x.Data.ToTime);

      renderer.May(x => x.UpdateExpiredState());

      // ToTime and server time are treated as milliseconds, so the difference is divided by 1000
      // to get seconds; the timer shows only while time remains.
      float leftTime = (time - ServerTimeUtils.currentServerTime) / 1000f;
      string timeStr = UIUtils.GetStringForSeconds(leftTime);

      _timer.SetVisible(leftTime > 0);
      _timer.Value.TrySetText(timeStr);
    }

    private void SetupItemRenderer(LotteryBannerRenderer item) {
      item.OnClick
          .MapListener(OnContainerSelect.Dispatch)
          .DisposeWith(this);

      item.DisposeWith(this);
    }

    private void StopAnimationRoutines() {
      _scroll.StopAnimation();
      _waitCoroutine.May(StopCoroutine);
      _animationCoroutine.May(StopCoroutine);
    }

    public void SetContainers(IList<GachaContainerSettings> containers) {
      _dataGroup.SetData(containers);
      RestartRotationRoutinue();
    }

    private void OnEnable() {
      RestartRotationRoutinue();
    }

    private void RestartRotationRoutinue() {
      StopAnimationRoutines();

      // isActiveAndEnabled guards StartCoroutine on an inactive object; OnEnable restarts the loop
      // once the view becomes active.
      if (isActiveAndEnabled && _dataGroup.Items.Count > 1) {
        _waitCoroutine = StartCoroutine(StartWaiting());
      }
    }

    private IEnumerator StartWaiting() {
      yield return new WaitForSeconds(_rotationTime);
      _animationCoroutine = StartCoroutine(StartSwapAnimation());
    }

    private IEnumerator StartSwapAnimation() {
      _animationIndex++;
      // PingPong bounces between 0 and count-1. Example with 3 items: counter values 1, 2, 3, 4
      // give indices 1, 2, 1, 0.
      var nextIndex = (int) Mathf.PingPong(_animationIndex, _dataGroup.Items.Count - 1);
      yield return DoStartDrag(nextIndex, _animationTime);
    }

    private int CalcCurrentIndex() {
      var x = System.Math.Abs(_dataGroup.Root.localPosition.x);
      var itemWidth = _dataGroup.ItemWidth;
      var index = x / itemWidth;
      // The index is the scroll offset divided by item width, truncated. Example: offset 650 with
      // width 300 gives index 2.
      return Mathf.Clamp((int) index, 0, _dataGroup.Items.Count);
    }

    private IEnumerator DoStartDrag(int dragTo, float animationTime) {
      // Converts an index into a normalized scroll position. With 4 items each step is 1/3, so
      // index 2 targets about 0.67.
      float perItem = 1f / (_dataGroup.Items.Count - 1);

      _scroll.MoveTo(dragTo * perItem, animationTime);

      yield return new WaitForSeconds(animationTime);

      // After the move finishes the wait restarts, so auto-rotation continues after a drag snap as
      // well.
      _waitCoroutine = StartCoroutine(StartWaiting());
    }

    public void SetVisible(bool isVisible) {
      _.SetVisible(isVisible);
      // Alpha is reset to 0 on every call so the fade-in starts from transparent; hiding skips the
      // animation.
      _alphaComponent.alpha = 0;
      isVisible.May(() => _visibilityAnimation.AnimateVisibility(true));
    }
  }
}
