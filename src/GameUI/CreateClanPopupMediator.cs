/*
 * Drives the clan popup in one of two modes, chosen when the mediator is registered: renaming the
 * player's current clan, or creating a new clan. The OK button is tied to CheckAndSave, which
 * validates the fields and checks the wallet. It then sends either a properties change or a create
 * command. The view closes on success; on failure the button's loading state is cleared. OnRemove
 * releases any request still pending.
 */
using BattleMechs.Client.Api;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Message;

using Game.Core;
using Game.Localization;


using MVCS.Services;
using MVCS.Services.Player;

using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;


using Zenject;
using InjectAttribute = Zenject.InjectAttribute;
using static Player;

namespace GameUI
{
	public class CreateClanPopupMediator : IMediator
	{
		[Inject]
		private ClanService _clanService;

		[Inject]
		private CreateClanPopup _view;

		private Holder _holder;

		private Price _submitPrice;

		private const string CaptionCreateTag = "clan/clan_create_dialog_header";
		private const string CaptionEditTag = "clan/clan_name_change_header";
		private const string CreateOkTag = "clan/button_create";
		private const string EditOkTag = "clan/button_rename";

		public void OnRegister()
		{
			if (_clanService.IsClanMember)
			{
				SetupForEdit();
			}
			else
			{
				SetupForCreate();
			}

			// The price is set after the Setup method has filled _submitPrice.
			_view.OkButtonProperties.Price = _submitPrice;
			// The listener is disposed together with the view.
			_view.OnOkButton.MapListener(CheckAndSave).DisposeWith(_view);
		}

		public void OnRemove()
		{
			Holder.SafeRelease(ref _holder);
		}

		private void CheckAndSave()
		{
			if (!_view.ClanAbbrField.IsValid() || !_view.ClanNameField.IsValid())
			{
				return;
			}

			// If the player cannot afford the price, the Bank screen opens instead and nothing is
			// sent.
			if (!MenuContext.Wallet.HaveEnoughMoney(_submitPrice))
			{
				MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Bank);
				return;
			}

			if (_clanService.IsClanMember)
			{
				// Each field that still matches the clan's current value is sent as
				// StringProperty.None(); a changed field is sent with its new value. For example,
				// keeping abbreviation "ABC" and typing a new name sends no abbreviation and only
				// the name.
				StringProperty abbr = string.Equals(_clanService.GetClanInfo.Abbreviation, _view.ClanAbbrField.GetValue()) ? StringProperty.None() : StringProperty.With(_view.ClanAbbrField.GetValue());
				StringProperty name = string.Equals(_clanService.GetClanInfo.Name, _view.ClanNameField.GetValue()) ? StringProperty.None() : StringProperty.With(_view.ClanNameField.GetValue());
				if (abbr != null || name != null)
				{
					_view.OkButton.ShowLoading();
					_view.ClanProperties.NewName = name;
					_view.ClanProperties.NewAbbreviation = abbr;
					_holder = _clanService.GetClanInfo.ChangeClanProperties(_view.ClanProperties, _view.Close, RequestFailed, true);
				}
			}
			else
			{
				_view.OkButton.ShowLoading();
				CreateClanCommand createClanCommand = new CreateClanCommand
				{
					ClanName = _view.ClanNameField.GetValue(),
					ClanAbbreviation = _view.ClanAbbrField.GetValue(),
					ClanSlogan = string.Empty,
					CountryFlag = _view.SelectCountry.SelectedCountryName
				};
				// On success the view closes; on failure RequestFailed runs. _holder keeps the
				// request so OnRemove can release it.
				_holder = _clanService.CreateClan(createClanCommand, _view.Close, RequestFailed);
			}
		}

		private void SetupForEdit()
		{
			_view.SelectCountry.SetCountry(_clanService.GetClanInfo.CountryFlag);
			_view.CaptionText.text = Localization.Localize(CaptionEditTag, false);
			// Both fields start with the clan's current values in the Unchanged state, and the
			// country selector is hidden because editing does not send a flag.
			_view.ClanAbbrField.InitField(_clanService.GetClanInfo.Abbreviation, ClanPropsFieldState.Unchanged, ClanController.ClanSettings.Validation.Abbreviation.MaxLength);
			_view.ClanNameField.InitField(_clanService.GetClanInfo.Name, ClanPropsFieldState.Unchanged, ClanController.ClanSettings.Validation.Name.MaxLength);
			_view.SelectCountry.gameObject.SetActive(false);
			_view.OkButtonProperties.Text = Localization.Localize(EditOkTag, false);
			// Price takes the soft and hard amounts as int, so the settings values are truncated
			// by the cast.
			_submitPrice = new Price((int)ClanController.ClanSettings.ChangeNamePrice.Soft, (int)ClanController.ClanSettings.ChangeNamePrice.Hard, 0, 0);
		}

		private void SetupForCreate()
		{
			_view.SelectCountry.SetCountry(ServerPlayerData.CountryFlag);
			_view.CaptionText.text = Localization.Localize(CaptionCreateTag, false);
			// Both fields start empty and Invalid, so CheckAndSave returns early until the player
			// fills them in.
			_view.ClanAbbrField.InitField(string.Empty, ClanPropsFieldState.Invalid, ClanController.ClanSettings.Validation.Abbreviation.MaxLength);
			_view.ClanNameField.InitField(string.Empty, ClanPropsFieldState.Invalid, ClanController.ClanSettings.Validation.Name.MaxLength);
			_view.OkButtonProperties.Text = Localization.Localize(CreateOkTag, false);
			_submitPrice = new Price((int)ClanController.ClanSettings.CreateClanPrice.Soft, (int)ClanController.ClanSettings.CreateClanPrice.Hard, 0, 0);
		}

		/// <summary>
		/// Only the loading state is cleared; the popup stays open so the player can try again.
		/// </summary>
		private void RequestFailed(int status, ResponseError code, BattleMechs.Client.Message.ErrorMessage message)
		{
			_view.OkButton.HideLoading();
		}
	}
}
