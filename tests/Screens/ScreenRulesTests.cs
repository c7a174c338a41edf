/*
 * Checks static helpers and small components directly, without any manager.
 * FestivalPopupTypeExtractor maps the "PopupType" setting to a FestivalPopupMode, and
 * DivisionInfoToContentItemCollectionConverter turns a division's rewards into currency items.
 * ProgressBarPrizeElement.Draw switches the mark's state objects, label and effect, and the
 * SetBool extension reaches every delegate in an array. The constructor resets the engine loop, so
 * each test builds its GameObjects on a fresh loop.
 */
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Leagues;
using GameUI;
using GameUI.Tools.BoolViewDelegates;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
	/// <summary>
	/// Rules the menu screens and popups rest on: which festival popup an inbox record asks for,
	/// the league rewards a division shows, the research bar's prize marks and the view delegates
	/// that drive several indicators at once.
	/// </summary>
	[Collection("Engine")]
	public class ScreenRulesTests
	{
		public ScreenRulesTests()
		{
			// Runs before each test, since xUnit makes a new instance of the class for every test.
			EngineLoop.Reset();
		}

		[Theory]
		[InlineData("AboutToStartEvent", FestivalPopupMode.Announcement)]
		[InlineData("StartEvent", FestivalPopupMode.Start)]
		[InlineData("AboutToFinishEvent", FestivalPopupMode.AboutToFinish)]
		[InlineData("FinishEvent", FestivalPopupMode.Finish)]
		[InlineData("FestivalCompensation", FestivalPopupMode.FestivalCompensationReady)]
		[InlineData("DelayedCompensation", FestivalPopupMode.FestivalCompensationDelayed)]
		[InlineData("SomethingNew", FestivalPopupMode.None)]
		public void AFestivalRecordNamesItsPopupByItsType(string type, FestivalPopupMode mode)
		{
			// The extractor reads only the "PopupType" entry; an unknown value such as
			// "SomethingNew" maps to None.
			var settings = new Dictionary<string, string> { { "PopupType", type } };

			Assert.Equal(mode, FestivalPopupTypeExtractor.ExtractType(settings));
		}

		[Fact]
		public void AFestivalRecordWithoutATypeIsTheBeginnersAndNoSettingsNone()
		{
			// An empty dictionary, with no "PopupType", gives Beginner, while a null dictionary
			// gives None.
			Assert.Equal(FestivalPopupMode.Beginner, FestivalPopupTypeExtractor.ExtractType(new Dictionary<string, string>()));
			Assert.Equal(FestivalPopupMode.None, FestivalPopupTypeExtractor.ExtractType(null));
		}

		[Fact]
		public void ADivisionShowsItsPositiveRewardsHardSoftThenWp()
		{
			var items = DivisionInfoToContentItemCollectionConverter.Convert(new DivisionInfo
			{
				RewardWp = 7,
				RewardSoft = 500,
				RewardHard = 20
			});

			// The order is always hard, soft, then WP, whatever order the properties are set in.
			Assert.Equal(new[] { "HARD", "SOFT", "WP" }, items.ConvertAll(i => i.Id).ToArray());
			// Each value is the division's amount: 20 hard, 500 soft and 7 WP.
			Assert.Equal(new long[] { 20, 500, 7 }, items.ConvertAll(i => i.Value).ToArray());
			Assert.All(items, i => Assert.Equal("CURRENCY", i.Type));
		}

		[Fact]
		public void ADivisionLeavesOutMissingAndZeroRewards()
		{
			var items = DivisionInfoToContentItemCollectionConverter.Convert(new DivisionInfo
			{
				RewardHard = null,
				RewardSoft = 0,
				RewardWp = 3
			});

			var item = Assert.Single(items);
			Assert.Equal("WP", item.Id);
			// A default DivisionInfo has no positive reward, so the list is empty.
			Assert.Empty(DivisionInfoToContentItemCollectionConverter.Convert(new DivisionInfo()));
		}

		private static ProgressBarPrizeElement Prize()
		{
			var go = new GameObject("Prize");
			var prize = go.AddComponent<ProgressBarPrizeElement>();
			// One object per state index: 0 and 1 are the BarStates used below, and index 2 is
			// checked to stay off.
			prize.states = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				prize.states[i] = new GameObject("State" + i);
				prize.states[i].AddComponent<RectTransform>();
				prize.states[i].transform.SetParent(go.transform, false);
			}
			prize.reward = new GameObject("Reward").AddComponent<Text>();
			// Starts as "old", so a test can see whether Draw rewrote it.
			prize.reward.text = "old";
			prize.effect = new GameObject("Effect");
			return prize;
		}

		[Fact]
		public void APrizeMarkShowsOnlyTheStateItIsDrawnIn()
		{
			var prize = Prize();

			// Arguments are the state index, the reward written to the label and whether the
			// effect plays.
			prize.Draw((int)BarStates.Taken, 25, false);

			Assert.False(prize.states[(int)BarStates.Fill].activeSelf);
			Assert.True(prize.states[(int)BarStates.Taken].activeSelf);
			Assert.False(prize.states[2].activeSelf);
			Assert.Equal("25", prize.reward.text);
			Assert.False(prize.effect.activeSelf);

			prize.Draw((int)BarStates.Fill, -1, true);

			Assert.True(prize.states[(int)BarStates.Fill].activeSelf);
			Assert.False(prize.states[(int)BarStates.Taken].activeSelf);
			// -1 keeps the label as it was; the effect follows the animate flag.
			Assert.Equal("25", prize.reward.text);
			Assert.True(prize.effect.activeSelf);
		}

		[Fact]
		public void AZeroRewardIsWrittenAndAMissingEffectIsNoError()
		{
			var prize = Prize();
			prize.effect = null;

			// Zero is written as "0", unlike -1, which leaves the label alone. A null effect
			// throws nothing.
			prize.Draw((int)BarStates.Fill, 0, true);

			Assert.Equal("0", prize.reward.text);
		}

		[Fact]
		public void AFlagReachesEveryIndicatorAndSkipsEmptySlots()
		{
			var first = new GameObject("First").AddComponent<GameObjectBoolViewDelegate>();
			var second = new GameObject("Second").AddComponent<GameObjectBoolViewDelegate>();
			// The null in the middle must be skipped while both real delegates are set.
			var delegates = new BoolViewDelegate[] { first, null, second };

			delegates.SetBool(false);

			Assert.False(first.gameObject.activeSelf);
			Assert.False(second.gameObject.activeSelf);

			delegates.SetBool(true);

			Assert.True(first.gameObject.activeSelf);
			Assert.True(second.gameObject.activeSelf);
			((BoolViewDelegate[])null).SetBool(true);
		}
	}
}
