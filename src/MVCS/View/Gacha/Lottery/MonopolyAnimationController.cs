/*
 * Plays the entrance and reset animations of the monopoly lottery screen as coroutines started on
 * ApplicationContext.CoroutineRunner. Awake turns timeline durations into cached WaitForSeconds
 * objects, so Awake must run before any public start method. Startup first hides every card, the
 * start cell, the lap rewards, the position marker and the middle block, then brings them back one
 * after another with timed pauses. Reset takes two calls: StartReset hides the lap widget and
 * plays start-reset on each card, and EndReset plays end-reset on each card, then replays the lap
 * reward reveal through ShowLapProgress.
 */
namespace MVCS.View.Gacha.Lottery
{
	using System.Collections;
	using Game.Core;
	using JetBrains.Annotations;
	using Solvovel.App.Utils.Extensions;
	using Scripts.Utils;
	using UnityEngine;
	using Widgets;
	using Widgets.LapProgress;

	public class MonopolyAnimationController : Photon.MonoBehaviour
	{
		/// <summary>
		/// Hashes are computed once; the "start" state is reused for the lap container, start cell,
		/// cards, lap items and position marker.
		/// </summary>
		private static readonly int StartAnimaton = Animator.StringToHash("start");
		private static readonly int StartResetAnimationHash = Animator.StringToHash("startReset");
		private static readonly int EndResetAnimationHash = Animator.StringToHash("endReset");

		[SerializeField]
		private MonopolyAnimationTimeline _timeline = null;

		[SerializeField]
		private MonopolyLotteryView _monopolyView = null;

		[SerializeField]
		private Animator _lapProgressContainer = null;

		[NotNull]
		public MonopolyAnimationTimeline Timeline
		{
			get
			{
				return _timeline;
			}
		}

		/// <summary>
		/// Built in Awake from the timeline; the same WaitForSeconds instance is yielded again in
		/// every pass of the per-card and per-lap loops.
		/// </summary>
		private WaitForSeconds _initialWait;
		private WaitForSeconds _startShowLapRewards;
		private WaitForSeconds _startLapProgressChain;
		private WaitForSeconds _startCardShowChain;
		private WaitForSeconds _resetCardStartResetChain;
		private WaitForSeconds _resetCardEndResetChain;

		/// <summary>
		/// The coroutine runs on the shared runner, not on this component; callers can yield the
		/// returned Coroutine to wait for the whole sequence.
		/// </summary>
		public Coroutine StartUp()
		{
			return ApplicationContext.CoroutineRunner.Start(DoStartupAnimation());
		}

		public Coroutine StartReset()
		{
			return ApplicationContext.CoroutineRunner.Start(DoStartResetAnimation());
		}

		public Coroutine EndReset()
		{
			return ApplicationContext.CoroutineRunner.Start(DoEndResetAnimation());
		}

		private void Awake()
		{
			_initialWait = new WaitForSeconds(_timeline.InitialWait);
			_startShowLapRewards = new WaitForSeconds(_timeline.MonopolyStartShowLapRewards);
			_startLapProgressChain = new WaitForSeconds(_timeline.MonopolyStartLapProgressChain);
			_startCardShowChain = new WaitForSeconds(_timeline.MonopolyStartCardShowChain);
			_resetCardStartResetChain = new WaitForSeconds(_timeline.MonopolyResetCardStartResetChain);
			_resetCardEndResetChain = new WaitForSeconds(_timeline.MonopolyResetCardEndResetChain);
		}

		private IEnumerator DoStartupAnimation()
		{
			_lapProgressContainer.gameObject.SetActive(false);

			// Every card is cast to MonopolyGachaItemRenderer, so an item of any other renderer
			// type throws InvalidCastException here.
			_monopolyView.CardsDataGroup.Items.ForEach(x =>
			{
				((MonopolyGachaItemRenderer)x).SetCurrentPosition(isCurrentPosition: false);
				x.SetVisible(false);
			});

			_monopolyView.StartCell.SetCurrentPosition(isCurrentPosition: false);
			_monopolyView.StartCell.Root.gameObject.SetActive(false);

			_monopolyView.LapProgressWidget.ProgressState.Items.ForEach(x => x.Reward.SetVisible(false));
			_monopolyView.LapProgressWidget.FinishedState.Item.Reward.TrySetVisible(false);
			_monopolyView.PositionMarker.Root.gameObject.SetActive(false);
			_monopolyView.MiddleBlockAnimator.Root.gameObject.SetActive(false);

			yield return _initialWait;

			_lapProgressContainer.gameObject.SetActive(true);
			_lapProgressContainer.Play(StartAnimaton);
			yield return _startShowLapRewards;

			_monopolyView.StartCell.Root.gameObject.TrySetActive(true);
			_monopolyView.StartCellAnimator.Play(StartAnimaton);

			// The card chain delay is yielded once after the start cell and again after each card;
			// with the timeline defaults and 8 cards, the last card's wait ends 0.5 + 0.2 + 0.2 +
			// 8 × 0.2 = 2.5 seconds in.
			yield return _startCardShowChain;

			foreach (var gachaItems in _monopolyView.CardsDataGroup.Items)
			{
				var item = (MonopolyGachaItemRenderer)gachaItems;
				item.SetVisible(true);
				item.Animator.Play(StartAnimaton);
				yield return _startCardShowChain;
			}

			// Yielding the nested IEnumerator makes the coroutine finish the whole lap reveal
			// before the middle block appears.
			yield return ShowLapProgress();

			_monopolyView.MiddleBlockAnimator.Root.gameObject.SetActive(true);
			_monopolyView.MiddleBlockAnimator.AnimateVisibility(true);
			_monopolyView.ForceUpdateCurrentPosition();
		}

		/// <summary>
		/// While the model's LapProgress count is greater than CurrentLap, the progress items are
		/// revealed from the last index down to 0; otherwise only the finished-state item is shown.
		/// For example, 3 laps with CurrentLap 1 reveal items 2, 1 and 0, while CurrentLap 3 shows
		/// only the finished item. At the end it activates the position marker and returns every
		/// lap item to its default state.
		/// </summary>
		public IEnumerator ShowLapProgress()
		{
			var isInProgress = _monopolyView.Model.LapProgress.Count > _monopolyView.Model.CurrentLap;
			if (isInProgress)
			{
				for (var i = _monopolyView.LapProgressWidget.ProgressState.Items.Count - 1; i >= 0; i--)
				{
					var item = _monopolyView.LapProgressWidget.ProgressState.Items[i];
					yield return ShowLapItem(item);
				}
			}
			else
			{
				yield return ShowLapItem(_monopolyView.LapProgressWidget.FinishedState.Item);
			}

			_monopolyView.PositionMarker.Root.gameObject.SetActive(true);
			_monopolyView.PositionMarker.Animator.Play(StartAnimaton);
			_monopolyView.LapProgressWidget.ProgressState.Items.Foreach(item => item.SetDefaultState());
			_monopolyView.LapProgressWidget.FinishedState.Item.SetDefaultState();
		}

		/// <summary>
		/// Shows the reward and starts the animation, then hands the shared lap chain wait back for
		/// the caller to yield; the method itself does not wait.
		/// </summary>
		private WaitForSeconds ShowLapItem(LapProgressItem item)
		{
			item.Reward.SetVisible(true);
			item.Animator.Play(StartAnimaton);
			return _startLapProgressChain;
		}

		private IEnumerator DoStartResetAnimation()
		{
			_monopolyView.LapProgressWidget.SetVisible(false);

			// Cards get start-reset in list order, staggered by the card start-reset delay; the
			// lap widget stays hidden until DoEndResetAnimation shows it again.
			foreach (var gachaItems in _monopolyView.CardsDataGroup.Items)
			{
				var item = (MonopolyGachaItemRenderer)gachaItems;
				item.Animator.Play(StartResetAnimationHash);
				yield return _resetCardStartResetChain;
			}
		}

		private IEnumerator DoEndResetAnimation()
		{
			foreach (var gachaItems in _monopolyView.CardsDataGroup.Items)
			{
				var item = (MonopolyGachaItemRenderer)gachaItems;
				item.Animator.Play(EndResetAnimationHash);
				yield return _resetCardEndResetChain;
			}

			_monopolyView.LapProgressWidget.SetVisible(true);
			// Rewards are hidden again so that ShowLapProgress can reveal them one by one, the
			// same way as at startup.
			_monopolyView.LapProgressWidget.ProgressState.Items.ForEach(x => x.Reward.SetVisible(false));
			_monopolyView.LapProgressWidget.FinishedState.Item.Reward.TrySetVisible(false);
			_lapProgressContainer.Play(StartAnimaton);
			yield return _startShowLapRewards;
			// This wait is read from the timeline at this point instead of being cached in Awake.
			yield return new WaitForSeconds(_timeline.MonopolyResetCardLapProgressWait);
			yield return ShowLapProgress();
		}
	}
}
