/*
 * Controls the lottery info panel: a help text and two reset buttons, one for while the main
 * reward is still available and one for after it has been received. SetState chooses which button
 * is visible and sets the help and label texts from the view state and the lottery view type
 * string. SetPrice and SetWaitState apply to both buttons alike. Clicks on either button raise the
 * single OnReset signal, and Dispose releases the listeners that OnInitialize wires.
 */
using System;
using Game.Core;
using Game.Localization;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using RSG;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Gacha.Lottery.Widgets
{
	public class GachaInfoPanel : LinkNode, IDisposable
	{
		public readonly Signal OnReset = new Signal();

		/// <summary>
		/// Label key for the reset buttons in the Run state. OverrideLoclization replaces it, and
		/// the new key shows on the next SetState call in Run.
		/// </summary>
		private string _resetLocalizationKey = "gacha/reset";

		public Text HelpText
		{
			get
			{
				return this.GetComponent<Text>("#helpText");
			}
		}

		public ResetButtonLinks ResetMainAvailableButton
		{
			get
			{
				return RequireLinks<ResetButtonLinks>("#resetMainAvailableButton");
			}
		}

		public ResetButtonLinks ResetMainReceivedButton
		{
			get
			{
				return RequireLinks<ResetButtonLinks>("#resetMainReceivedButton");
			}
		}

		public FadeInOutAnimation VisibilityAnimation
		{
			get
			{
				return RequireLinks<FadeInOutAnimation>(string.Empty);
			}
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// Both buttons feed the same signal, so listeners cannot tell which one was clicked.
			ResetMainAvailableButton.OnClick.MapListener(() => OnReset.Dispatch()).DisposeWith(this);
			ResetMainReceivedButton.OnClick.MapListener(() => OnReset.Dispatch()).DisposeWith(this);
		}

		public void OverrideLoclization(string resetKey)
		{
			_resetLocalizationKey = resetKey;
		}

		public void SetState(LuckyGachaViewState state, bool isMainReceived, string viewType)
		{
			// In FirstRun neither button shows. Otherwise isMainReceived decides which one of the
			// two is visible.
			ResetMainAvailableButton.SetVisible(state != LuckyGachaViewState.FirstRun && !isMainReceived);
			ResetMainReceivedButton.SetVisible(state != LuckyGachaViewState.FirstRun && isMainReceived);
			// Only the available button's price view is toggled here. It is hidden in FirstRun.
			ResetMainAvailableButton.CurrencyView.SetVisible(!(state == LuckyGachaViewState.FirstRun));

			// States not listed here leave the help and label texts unchanged.
			switch (state)
			{
				case LuckyGachaViewState.ExcludeItems:
				HelpText.text = GetLotteryRulesText(viewType);
				break;
				case LuckyGachaViewState.FirstRun:
				HelpText.text = Localization.GetText("gacha/lucky/help_lottery_before_start", false);
				// In FirstRun both buttons read as changing the exclusions rather than as a reset.
				ResetMainAvailableButton.Label.text = Localization.GetText("gacha/change_exclude", true);
				ResetMainReceivedButton.Label.text = Localization.GetText("gacha/change_exclude", true);
				break;
				case LuckyGachaViewState.Run:
				HelpText.text = GetLotteryResetText(viewType);
				ResetMainAvailableButton.Label.text = Localization.GetText(_resetLocalizationKey, true);
				ResetMainReceivedButton.Label.text = Localization.GetText(_resetLocalizationKey, true);
				break;
			}
		}

		public class ResetButtonLinks : WaitButtonLinks {
			/// <summary>
			/// Two link keys passed together to RequireLinks: a nested path and the empty key for
			/// the node itself.
			/// </summary>
			private static readonly string[] currencyViewKeys =
			{
				"#buttonContent#currencyView",
				string.Empty
			};

			public CurrencyItemRenderer CurrencyView
			{
				get
				{
					return RequireLinks<CurrencyItemRenderer>(currencyViewKeys);
				}
			}

			public void SetCurreny(CurrencyCount value)
			{
				CurrencyView.SetData(value);
			}
		}

		/// <summary>
		/// Applies to both buttons, visible or not, so the button shown after a later SetState is
		/// already in the same wait state.
		/// </summary>
		public void SetWaitState(bool isWaiting)
		{
			ResetMainAvailableButton.SetWaitState(isWaiting);
			ResetMainReceivedButton.SetWaitState(isWaiting);
		}

		/// <summary>
		/// Maps the view type to a rules help key. Any other value, null included, matches no case
		/// and gives an empty text.
		/// </summary>
		string GetLotteryRulesText(string viewType)
		{
			switch (viewType)
			{
				case "CARDS":
				return Localization.GetText("gacha/lucky/help_lottery_rules_description/cards", false);

				case "WHEEL_OF_FORTUNE":
				return Localization.GetText("gacha/lucky/help_lottery_rules_description/wheel", false);

				case "MONOPOLY":
				return Localization.GetText("gacha/lucky/monopoly/help", false);
			}

			return string.Empty;
		}
		/// <summary>
		/// Only CARDS and WHEEL_OF_FORTUNE have reset help text. MONOPOLY and any other type get an
		/// empty string.
		/// </summary>
		string GetLotteryResetText(string viewType)
		{
			switch (viewType)
			{
				case "CARDS":
				case "WHEEL_OF_FORTUNE":
				return Localization.GetText("gacha/lucky/help_lottery_reset_description", false);
			}

			return string.Empty;
		}

		/// <summary>
		/// Both buttons get the same price, so the visible one is correct whichever SetState
		/// picked.
		/// </summary>
		public void SetPrice(CurrencyCount resetPrice)
		{
			ResetMainAvailableButton.SetCurreny(resetPrice);
			ResetMainReceivedButton.SetCurreny(resetPrice);
		}

		public void Dispose()
		{
			this.DisposeBy();
		}
	}
}
