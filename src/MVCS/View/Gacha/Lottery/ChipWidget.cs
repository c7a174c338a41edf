/*
 * Moves a chip around a looping board of cells, one cell at a time, by animating its transform.
 * SetFieldItems builds the board with the start cell at index 0 and the reward cells after it, so
 * Move and ForceMove take a reward index and add one to it. Move runs MoveProcess on the shared
 * coroutine runner. MoveProcess steps through the cells with SubMoveProcess, wraps past the last
 * cell, and stops early when it lands on the start cell, recording this in IsStoppedOnStart.
 * ForceMove cancels that routine and jumps straight to the target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Core;
using MVCS.View.Gacha.Lottery.Widgets;
using Solvovel.App.Components.Links;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace MVCS.View.Gacha.Lottery
{
    public class ChipWidget : LinkNode, IDisposable
    {
        /// <summary>
        /// List index of the start cell; landing on it ends a move early.
        /// </summary>
        private const int StartPosition = 0;

        /// <summary>
        /// Board cells in travel order: index 0 is the start cell, then the reward cells, so reward
        /// i sits at index i + 1.
        /// </summary>
        private readonly List<IMonopolyFieldItem> _rewards = new BattleMechs.Client.Message.Collection<IMonopolyFieldItem>();
        /// <summary>
        /// List index of the cell the chip is on; ForceMove and each completed step update it.
        /// </summary>
        private int _currentIndex;
        private float _speed = 1f;
        /// <summary>
        /// Pause between steps; until Init runs it is null, and yielding null waits a single frame.
        /// </summary>
        private WaitForSeconds _moveDelay;
        private Coroutine _moveRoutine;

        public bool IsStoppedOnStart { get; private set; }

        public Animator Animator
            => GetComponent<Animator>(RootKey);

        public void Init(MonopolyAnimationTimeline timeline)
        {
            _speed = timeline.PositionWidgetMoveSpeed;
            _moveDelay = new WaitForSeconds(timeline.PositionWidgetMoveDelay);
        }

        public void SetFieldItems(StartCellWidget startCell, List<LotteryGachaRewardItem> rewards)
        {
            _rewards.Clear();
            _rewards.Add(startCell);
            // Each reward is cast to MonopolyGachaItemRenderer, so an item of any other type makes
            // the cast throw.
            rewards.ForEach(item => _rewards.Add((MonopolyGachaItemRenderer) item));
        }

        public Coroutine Move(int targetIndex)
        {
            // Shift past the start cell: Move(2) targets list index 3, the third reward cell.
            targetIndex++;
            return _moveRoutine = ApplicationContext.CoroutineRunner.Start(MoveProcess(targetIndex));
        }

        public void ForceMove(int targetIndex)
        {
            _moveRoutine?.May(ApplicationContext.CoroutineRunner.Stop);

            targetIndex++;

            // Clear the marker state on every cell before marking the target, so only one cell
            // shows as current.
            _rewards.ForEach(x => x.SetCurrentPosition(isCurrentPosition: false, isLast: true));
            // Snaps instantly; ForceMove(-1) lands on the start cell at list index 0.
            Root.position = _rewards[targetIndex].Root.position;
            _rewards[targetIndex].SetCurrentPosition(isCurrentPosition: true, isLast: false);

            _currentIndex = targetIndex;
        }

        public void Dispose()
        {
            this.DisposeBy();
        }

        private IEnumerator MoveProcess(int targetIndex)
        {
            IsStoppedOnStart = false;

            // Already on the target: nothing moves and IsStoppedOnStart stays false.
            if (_currentIndex == targetIndex)
            {
                yield break;
            }

            while (_currentIndex != targetIndex)
            {
                int subTarget = _currentIndex + 1;
                // Wrap past the last cell back to the start. With a start cell and five rewards
                // (count 6), a step from index 5 goes to 0.
                if (subTarget >= _rewards.Count)
                {
                    subTarget = 0;
                }

                _rewards[_currentIndex].SetCurrentPosition(isCurrentPosition: false, isLast: false);
                Vector3 from = _rewards[_currentIndex].Root.position;
                Vector3 to = _rewards[subTarget].Root.position;

                UISoundsController.instance.PlaySound(UISounds.MonopolyChipMove);
                _rewards[subTarget].SetCurrentPosition(isCurrentPosition: true, isLast: false);
                yield return ApplicationContext.CoroutineRunner.Start(SubMoveProcess(from, to));

                _currentIndex = subTarget;

                // Reaching the start ends the move even if the target lies beyond it;
                // MonopolyLotteryView reads IsStoppedOnStart and calls Move again to continue.
                if (_currentIndex == StartPosition)
                {
                    IsStoppedOnStart = true;
                    yield break;
                }

                yield return _moveDelay;
            }
        }

        private IEnumerator SubMoveProcess(Vector3 from, Vector3 to)
        {
            Vector3 direction = to - from;
            Vector3 normalDirection = direction.normalized;

            float sqrLength = direction.sqrMagnitude;
            WaitForEndOfFrame wait = new WaitForEndOfFrame();

            // Advance by _speed world units per second until the chip has travelled at least the
            // segment length; a zero-length segment skips the loop.
            while ((Root.position - from).sqrMagnitude < sqrLength)
            {
                yield return wait;

                float magnitudeIncrement = _speed * Time.deltaTime;
                Vector3 vectorIncrement = normalDirection * magnitudeIncrement;
                Root.position += vectorIncrement;
            }

            // Snap to the exact endpoint to drop the overshoot from the last frame's step.
            Root.position = to;
        }
    }
}
