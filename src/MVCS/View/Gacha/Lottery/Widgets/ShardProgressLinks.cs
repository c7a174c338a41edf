/*
 * Shows progress toward collecting a reward's shards as a slider and a "current / required" label,
 * plus a tag once the count reaches the requirement. Each SetData animates from the previous
 * count, or from OverrideOldValue when it is positive, to the new count in a coroutine on the
 * shared ApplicationContext runner. A running animation is stopped before a new one starts and on
 * Dispose. The info button re-sends the current item's content info as OnInfoClick.
 */
using System;
using System.Collections;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Core;
using Solvovel.App.Components;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Gacha.Lottery.Widgets {
    public class ShardRewardInfo {
        public string Icon;
        public long CurrentCount;
        public long RequireCount;
        public string RewardId;
        public ContentItemInfo ContenItem;
    }

    public class ShardProgressLinks : WidgetLinks, IItemRenderer<ShardRewardInfo>, IDisposable {
        public readonly Signal<ContentItemInfo> OnInfoClick = new Signal<ContentItemInfo>();

        private ShardRewardInfo _data;
        private float _animationDuration;
        private float _animationTime;
        private long _oldValue;
        /// <summary>
        /// While this is positive, every SetData starts its animation from it instead of from the
        /// previous count. SetData does not reset it.
        /// </summary>
        public long OverrideOldValue;
        private Coroutine _animationRoutine;

        public ShardProgressLinks() {
        }

        private Slider Slider {
            get { return GetComponent<Slider>("#slider"); }
        }

        private Button InfoButton {
            get { return GetComponent<Button>("#helpButton"); }
        }

        private GameObject CollectedTag {
            get { return GetGameObject("#collected-tag"); }
        }

        protected override void OnInitialize() {
            base.OnInitialize();
            InfoButton.onClick.MapListener(() => OnInfoClick.Dispatch(_data.ContenItem)).DisposeWith(this);
        }

        public void SetAnimationTime(float value) {
            // Negative durations are clamped to 0, which makes Animate skip its loop and jump
            // straight to the final value.
            _animationDuration = Mathf.Max(0, value);
        }

        public void SetData(ShardRewardInfo data) {
            _oldValue = OverrideOldValue > 0 ? OverrideOldValue : _data.May(x => x.CurrentCount);
            _data = data;
            ChangeIconById.Change(data.Icon, Icon.gameObject);
            // Example: 20 of 20 shards shows the tag, and 19 of 20 hides it.
            CollectedTag.TrySetActive(data.CurrentCount >= data.RequireCount);
            AnimateChangeValue();
        }

        private void AnimateChangeValue() {
            // The earlier routine is stopped so that two animations never write to the slider at
            // once.
            _animationRoutine.May(ApplicationContext.CoroutineRunner.Stop);
            _animationRoutine = ApplicationContext.CoroutineRunner.Start(Animate());
        }

        private IEnumerator Animate() {
            _animationTime = 0;
            // The loop also ends at once when the count is unchanged. Example: old 10, new 20,
            // duration 1s: at 0.5s the label shows 15. The cast to int truncates, so at 0.55s it
            // also shows 15 (15.5 truncated).
            while(_animationTime < _animationDuration && _oldValue != _data.CurrentCount) {
                var current = (int)Mathf.Lerp(_oldValue, _data.CurrentCount, _animationTime/_animationDuration);
                UpdateSliderValues(current, _data.RequireCount);
                yield return new WaitForEndOfFrame();
                _animationTime += Time.deltaTime;
            }
            // After the loop, the exact target is written. This covers both the truncation and any
            // time overshoot.
            UpdateSliderValues(_data.CurrentCount, _data.RequireCount);
        }

        private void UpdateSliderValues(long current, long required) {
            // The ratio is clamped to 0..1, so 25 of 20 fills the slider while the label still
            // reads 25 / 20.
            Slider.value = Mathf.Clamp(current / (float)required, 0, 1);
            Value.TrySetText(current + " / " + required);
        }

        public void Dispose() {
            _animationRoutine.May(ApplicationContext.CoroutineRunner.Stop);
            DisposeSyntax.DisposeBy(this);
        }
    }
}
