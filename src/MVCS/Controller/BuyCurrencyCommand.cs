/*
 * Handles a request to buy more of a currency by choosing where to send the player from the
 * currency's TypeId. Hard and soft currency open the bank screen, with soft adding the SC bank
 * mode. WP opens the laboratory and INFLUENCE opens the influence shop. Royale tokens and every
 * other id look up a bank config and show the generic purchase popup with their own title key. The
 * analytics override key travels with every screen's arguments.
 */
namespace MVCS.Controller {
    using Solvovel.App.MVCS.Commands;
    using Solvovel.App.MVCS.Installer;
    using Services;
    using System.Collections.Generic;
    using UI_2._0.Popups;
    using Zenject;
    using InjectAttribute = Zenject.InjectAttribute;
    using static Price;
	using Solvovel.App.Utils.Extensions;
	using GameUI;
	using Game.Localization;
	using Game.Core;
	using Game.Shards;
	using BattleMechs.Client;

	public class BuyCurrencyCommand : ICommand {
		[Inject]
		private CurrencyType _currency;
		[Inject]
		private string _overrideAnalitycsKey;
		[Inject]
		private IScreenManager _screenManager;
		[Inject(Id = MVCSInstallerKeys.ContextContainer)]
		private DiContainer _container;
		
		public void Execute() {
			// The override key is always added, even when the signal sent an empty string.
			var args = new Dictionary<string, string> {{ "override_analitycs_key", _overrideAnalitycsKey }};
			switch (_currency.TypeId) {
				case "HARD":
					GameUI.UIScreen.Show(ScreensManager.Screens.Bank, args);
					break;
				case "SOFT":
					args.Add("mode", BankScreenPart.BankUIState.SC.ToString());
					GameUI.UIScreen.Show(ScreensManager.Screens.Bank, args);
					break;
				case "WP":
					GameUI.UIScreen.Show(ScreensManager.Screens.Laboratory, args);
					break;
				case "INFLUENCE":
					GameUI.UIScreen.Show(ScreensManager.Screens.InfluenceShop, args);
					break;
				case "ROYALE_TOKEN":
					var config = Definitions.BankDefinition.Instance.GetConfig(_currency);
					config.May( x => ShowGenericCurrencyPopup(x, "buy_tokens_header"));
					break;
				// Any other TypeId lands here and gets the gacha purchase title.
				default:
					var gachaConfig = Definitions.BankDefinition.Instance.GetConfig(_currency);
					gachaConfig.May(x => ShowGenericCurrencyPopup(x, "events/gacha/buy_head"));
					break;
			}
		}

		/// <summary>
		/// Rebind replaces any earlier BuyGenericCurrencyData in the context container, so the
		/// popup created right after sees this purchase's data. The analytics source falls back to
		/// the current screen type when no override key was given, null or empty alike.
		/// </summary>
		private void ShowGenericCurrencyPopup(Definitions.BankCurrencyDefinition config, string titleKey)
		{
			_container.Rebind<BuyGenericCurrencyData>().FromInstance(new BuyGenericCurrencyData()
			{
				IapConfig = config,
				AnalitycsSource = string.IsNullOrEmpty(_overrideAnalitycsKey) ? _screenManager.CurrentScreen.ScreenType.ToString() : _overrideAnalitycsKey
			});
			BuyGenericCurrencyPopup.Create(titleKey);
		}
	}
}
