/*
 * Runs a wheel-of-fortune lottery by highlighting the available items one after another, each for
 * as long as a slowdown curve gives, until the highlight stops on the won item.
 * StartGachaOpenAnimation resets the shared timer, picks the run length and starts RunAnimation on
 * the coroutine runner. While _shouldAnimate is set, Update adds frame time to that timer and
 * RunAnimation reads it at each step. StopOnReward waits for the highlight to reach the reward and
 * clears _shouldAnimate, which stops the timer and ends the loop; FinishGachaOpenAnimation then
 * marks the item as received.
 */
namespace MVCS.View.Gacha.Lottery
{
    using BattleMechs.Client.Message;
    using Game.Core;
    using MVCS.Services;
    using MVCS.View.Gacha.Lottery.Widgets;
    using Solvovel.App.Components.Links.Common;
    using Solvovel.App.Utils.DisposableManagement;
    using Solvovel.App.Utils.Extensions;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Zenject;
    using InjectAttribute = Zenject.InjectAttribute;

    public class WheelOfFortuneLotteryView : CardsLotteryView
    {
        #region Injects

        [Inject]
        private IScreenManager _screenManager;

        #endregion

        #region Fields

        /// <summary>
        /// Run length used for the last open instead of the base class's _minGachaOpenDuration.
        /// </summary>
        [Header("Wheel of fortune")] [SerializeField]
        private float _lastMinGachaOpenDuration = 1f;

        /// <summary>
        /// Maps normalized run time (0 to 1) to the seconds spent on each item.
        /// </summary>
        [SerializeField] private AnimationCurve _slowdownCurve;

        /// <summary>
        /// Index of the highlighted item; StopOnReward polls it.
        /// </summary>
        private int _currentIndex;
        private bool _shouldAnimate;
        private Coroutine _wheelRunCoroutine;
        /// <summary>
        /// Seconds since the run started, advanced in Update.
        /// </summary>
        private float _rollAnimationTime;
        private float _stayOnItemDuration;
        private float _overallDuration;

        #endregion

        #region Links

        private WaitButtonLinks RollButton
            => _.RequireLinks<WaitButtonLinks>("#gameState");

        private CurrencyItemRenderer RollPrice
            => _.RequireLinks<CurrencyItemRenderer>("#gameState#buttonContent#pricePanel");

        #endregion

        protected override void OnRegister()
        {
            base.OnRegister();

            RollButton.OnClick
                .MapListener(() => OnItemOpen.Dispatch(null))
                .DisposeWith(this);
        }

        public override void SetRemaining(List<LuckyGachaRewardData> remainingItems, int itemsCount)
        {
            //Do nothing
        }

        public override void SetContext(GachaContainerViewModel viewModel)
        {
            base.SetContext(viewModel);

            RollPrice.SetData(viewModel.OpenPrice);
            // The price panel is hidden when the price list is empty.
            RollPrice.SetVisible(viewModel.OpenPrice.Count > 0);
        }

        protected override void OnRemove()
        {
            base.OnRemove();
            // Stops the wheel routine on the shared runner when the view is removed.
            _wheelRunCoroutine?.May(ApplicationContext.CoroutineRunner.Stop);
        }

        public override IEnumerator StartGachaOpenAnimation(int rewardIndex, bool isLast)
        {
            _rollAnimationTime = 0;
            _overallDuration = isLast ? _lastMinGachaOpenDuration : _minGachaOpenDuration;

            // Starting from -1 makes the search begin at index 0; at least one item must be
            // AVAILABLE.
            _currentIndex = GetNextIndextWheelIndex(-1);
            _shouldAnimate = true;
            _wheelRunCoroutine = ApplicationContext.CoroutineRunner.Start(RunAnimation());

            GachaInfoPanel.SetWaitState(true);
            RollButton.SetWaitState(true);
            yield return new WaitForSeconds(_overallDuration);
        }

        protected override void Update()
        {
            base.Update();

            if (_shouldAnimate)
            {
                _rollAnimationTime += Time.deltaTime;
            }
        }

        private IEnumerator RunAnimation()
        {
            while (_shouldAnimate)
            {
                // Clamped at 1, so once the run length has passed the dwell time stays at the
                // curve's end value. Example: with a 2 s run and 1 s elapsed, the value is 0.5 and
                // the item stays lit for curve(0.5) seconds.
                float normalizedAnimationTime = Mathf.Min(_rollAnimationTime / _overallDuration, 1f);
                _stayOnItemDuration = _slowdownCurve.Evaluate(normalizedAnimationTime);

                CardsDataGroup.Items[_currentIndex].ShowWheelVfx();
                yield return new WaitForSeconds(_stayOnItemDuration);

                _currentIndex = GetNextIndextWheelIndex(_currentIndex);
            }

            _wheelRunCoroutine?.May(StopCoroutine);
        }

        public override IEnumerator FinishGachaOpenAnimation(int rewardIndex)
        {
            GachaInfoPanel.SetWaitState(false);
            RollButton.SetWaitState(false);
            CardsDataGroup.Items[rewardIndex].MarkReceived();
            yield return new WaitForSeconds(_markReceivedDuration);
        }

        private int GetNextIndextWheelIndex(int currentIndex)
        {
            int i = currentIndex;
            // Checks at most one full lap, wrapping past the end; with four items and a start at
            // index 3, it tests 0, 1, 2, then 3.
            for (int _ = 0; _ < CardsDataGroup.Items.Count; _++)
            {
                i++;
                if (i >= CardsDataGroup.Items.Count)
                {
                    i = 0;
                }

                if (CardsDataGroup.Items[i].Data.Status == "AVAILABLE")
                {
                    return i;
                }
            }

            // No item available: stop the wheel and return -1.
            _shouldAnimate = false;
            return -1;
        }

        public override IEnumerator StopOnReward(int rewardIndex)
        {
            // Only AVAILABLE items are ever highlighted, so the reward item must be one of them
            // for this loop to end.
            while (_currentIndex != rewardIndex)
            {
                yield return null;
            }

            // Clearing the flag stops the timer in Update and ends RunAnimation after its current
            // wait.
            _shouldAnimate = false;

            //Even when we stopped, we must play stayOnIndex animation
            yield return new WaitForSeconds(0.5f);
        }

        public override IEnumerator MarkRewardAsReceivedAnimation(int rewardIndex)
        {
            // Yields a single frame; FinishGachaOpenAnimation applies the received mark.
            yield return null;
        }

        public override IEnumerator DoStartResetAnimation()
        {
            _screenManager.ChangeLoadingSplashVisibility(true);
            // Fixed short wait after the loading splash is shown.
            yield return new WaitForSeconds(0.35f);
        }

        public override IEnumerator DoEndResetAnimation()
        {
            _screenManager.ChangeLoadingSplashVisibility(false);
            yield return null;
        }
    }
}
