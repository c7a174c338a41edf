/*
 * Adds monopoly board state to the gacha container view model. The container's reward list is
 * split into equal laps, one per lap reward, and the absolute CurrentPosition selects both the lap
 * and the cell within it. CreateDataWrappers sets CurrentLap, rebuilds LapProgress and passes only
 * the current lap's cards to the base wrapper. SetGachaContainer calls the base method first, then
 * derives the remaining lap fields using CurrentLap as CreateDataWrappers last set it.
 */
namespace MVCS.View.Gacha.Lottery
{
	using System.Collections.Generic;
	using BattleMechs.Client.Message;
	using BattleMechs.Client.Message.Gacha;
	using BattleMechs.Client.Message.Gacha.Reward;
	using JetBrains.Annotations;
	using MVCS.Services.Happenings.Containers;
	using Newtonsoft.Json;
	using UnityEngine;

	public class MonopolyGachaContainerViewModel : GachaContainerViewModel
	{
		[NotNull]
		public readonly IList<LapProgressData> LapProgress = new List<LapProgressData>();

		public int CurrentLap { get; private set; }
		public int StepsToEndLap { get; private set; }
		public int FieldPosition { get; private set; }
		public bool IsPrevLapUpgradable { get; private set; }
		public bool IsLastLapReached { get; private set; }

		protected override void CreateDataWrappers(IList<GachaRewardMessage> rewards)
		{
			var position = _container.Monopoly.CurrentPosition;
			var lapCount = _container.Monopoly.LapRewards.Count;
			// Integer division: 24 rewards and 3 lap rewards give 8 cards per lap. Zero lap
			// rewards divides by zero, and any remainder cards fall outside every lap slice.
			var cardsPerLap = _container.Rewards.Count / lapCount;
			CurrentLap = _container.Monopoly.CurrentPosition / cardsPerLap;

			// Clamping keeps GetRange inside the list once the position passes the last lap:
			// position 25 with 8 per lap gives CurrentLap 3, clamped to 2, which takes cards 16 to
			// 23.
			var clampedLap = Mathf.Min(CurrentLap, lapCount - 1);
			var lapRewards = ((List<GachaRewardMessage>)_container.Rewards).GetRange(clampedLap * cardsPerLap, cardsPerLap);

			LapProgress.Clear();
			var lapItems = _container.Monopoly.LapRewards;
			for (int i = 0; i < lapItems.Count; i++)
			{
				var lapItem = lapItems[i];

				// With position 10 and 8 per lap, lap 0 gets (8 - (8 - 10)) / 8 = 1.25, lap 1 gets
				// 0.25 and lap 2 gets -0.75; values are not clamped.
				var progressIndex = (i + 1) * cardsPerLap;
				var isCurrentLap = progressIndex <= position;
				// Only the last lap wraps once its end is reached: position 24 becomes 0 and
				// progressIndex becomes 8, so the last lap shows 0.
				if (isCurrentLap && lapItems.Count - 1 == i)
				{
					progressIndex = cardsPerLap;
					position %= cardsPerLap;
				}

				var progress = (float)(cardsPerLap - (progressIndex - position)) / cardsPerLap;
				var lapData = new LapProgressData
				{
					Reward = lapItem.ContentItemInfo,
					NormalizedProgress = progress,
					Position = i + 1,
				};
				// Inserting at the front stores laps in reverse order, so LapProgress[0] is the
				// last lap.
				LapProgress.Insert(0, lapData);
			}

			base.CreateDataWrappers(lapRewards);
		}

		public override void SetGachaContainer(GachaContainerSettings gachaContainer, HappeningSettings happeningSettings)
		{
			base.SetGachaContainer(gachaContainer, happeningSettings);
			var position = _container.Monopoly.CurrentPosition;
			var lapCount = _container.Monopoly.LapRewards.Count;
			var cardsPerLap = _container.Rewards.Count / lapCount;
			// Position 10, CurrentLap 1 and 8 per lap give 16 - 10 = 6 steps.
			StepsToEndLap = (CurrentLap + 1) * cardsPerLap - position;
			// A position of -1 passes through unchanged; position 10 with 8 per lap gives cell 2.
			FieldPosition = position != -1 ? position % cardsPerLap : position;
			// With 3 laps, CurrentLap 2 makes both flags true, and CurrentLap 3 makes only
			// IsLastLapReached true.
			IsPrevLapUpgradable = CurrentLap < lapCount;
			IsLastLapReached = CurrentLap >= lapCount - 1;
		}

		protected override LuckyGachaViewState CalculateCurrentState()
		{
			return _container.Monopoly.CurrentPosition >= 0
				? LuckyGachaViewState.ShowContinue
				: LuckyGachaViewState.ShowNextReward;
		}

		/// <summary>
		/// Difference between the position in the received reward's override container and the
		/// current position, so 10 to 14 gives 4; the result is not wrapped around the board.
		/// </summary>
		public int GetNewDiceSide(PlayerRewardMessage receivedReward)
		{
			return receivedReward.OverrideContainer.Monopoly.CurrentPosition - _container.Monopoly.CurrentPosition;
		}
	}

	public class LapProgressData
	{
		public ContentItemInfo Reward;
		public float NormalizedProgress;
		public int Position;

		/// <summary>
		/// Copies the three fields into a new instance.
		/// </summary>
		public LapProgressData Clone()
		{
			return new LapProgressData
			{
				Reward = Reward,
				NormalizedProgress = NormalizedProgress,
				Position = Position,
			};
		}
	}
}
