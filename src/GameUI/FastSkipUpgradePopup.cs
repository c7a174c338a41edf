using Game.Core;
using Game.Localization;

namespace GameUI
{
	/// <summary>
	/// Shown when an upgrade is asked for while another item is still upgrading: buying the skip
	/// finishes the running upgrade at once, and the asked-for upgrade starts after it.
	/// </summary>
	public class FastSkipUpgradePopup : UniversalPopup
	{
		private const string _prefabPath = "UI/Popups/FastSkipUpgradePopup";
		private const string _mainTextTag = "upgrade/other_upgrade_in_progress";
		private const string _cancelButtonTag = "Cancel";
		private const string _skipButtonTag = "Skip";
		private const string _analyticsSource = "FastSkipUpgradePopup";

		/// <summary>
		/// The skip button carries the running upgrade's skip price; the cancel button only closes.
		/// </summary>
		public static FastSkipUpgradePopup Create(IUpgradableItem candidate, IUpgradableItem currentUpgrade)
		{
			var parameters = new UniversalPopupParameters
			{
				MainText = Localization.GetFormattedText(_mainTextTag, false, FontColor.GetActive(currentUpgrade.Name)),
				HideButton = true,
				DialogType = UniversalPopupParameters.PopupType.Dialog,
				Buttons = new[]
				{
					new ButtonForPopupParameters
					{
						Decision = ButtonDecisionColor.Minor,
						Text = Localization.GetText(_cancelButtonTag),
						Sound = UISounds.Cancel
					},
					new ButtonForPopupParameters
					{
						Text = Localization.GetText(_skipButtonTag),
						Decision = ButtonDecisionColor.Good,
						Price = currentUpgrade.GetUpgradeSkipCost(),
						OnClick = () => MenuContext.UpgradeController.SkipUpgrade(currentUpgrade, _analyticsSource,
							finished => MenuContext.UpgradeController.Upgrade(candidate, _analyticsSource), null),
						Sound = UISounds.UpgradeSkip
					}
				}
			};

			return UniversalPopup.Create(parameters, _prefabPath) as FastSkipUpgradePopup;
		}
	}
}
