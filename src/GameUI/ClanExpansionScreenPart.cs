/*
 * Shows a clan expansion event's progress and lets the player donate currency packs to raise clan
 * capacity. Start puts the pack and buy buttons into a loading state and requests event info. Each
 * loaded info, whether from that request or from a donation reply, becomes _currentInfo while the
 * older one moves to _previousInfo. RefreshState then sorts the result into Invalid, InProcess or
 * Maximum, sets the panels, and animates the progress bar from the old experience to the new.
 * Donations disable the buttons while pending and open the bank when funds are short. Request
 * holders are released on reply or when the screen hides, and a finish-event mail closes the
 * screen.
 */
using System;
using System.Collections;
using BattleMechs.Client.Api.V1.Festival;
using BattleMechs.Client.Message;
using Game.Clan;
using Game.Core;
using Game.Localization;
using Game.Mail;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class ClanExpansionScreenPart : BaseUIScreenPart, IMailSubscriber<ClanExpansionFinishedMailMessage>
	{
		[Header("State")]
		[SerializeField]
		private Text _progressLabel;
		[SerializeField]
		private Slider _progress;
		[SerializeField]
		private Text _capacity;

		[Header("Panels")]
		[SerializeField]
		private GameObject _progressPanel;
		[SerializeField]
		private GameObject _maximumPanel;
		[SerializeField]
		private GameObject _buyPanel;
		[SerializeField]
		private GameObject _buyCurrencyPanel;

		[Header("Animations")]
		[SerializeField]
		private Animation _animation;
		[SerializeField]
		private AnimationClip _animationClip;

		[Header("Packs")]
		[SerializeField]
		private ClanExpansionDonateButton _firstPackButton;
		[SerializeField]
		private ClanExpansionDonateButton _secondPackButton;

		[Header("Other")]
		[SerializeField]
		private Button[] _buttons;
		[SerializeField]
		private Text _buyCurrencyText;
		[SerializeField]
		private Image _buyCurrencyIcon;
		[SerializeField]
		private GameObject _buyCurrencyThrobber;
		/// <summary>
		/// Receives the current experience as {0} and the next threshold's experience as {1}.
		/// </summary>
		[SerializeField]
		private string _counterFormat;

		/// <summary>
		/// The info from before the latest load; the animation coroutine starts from its values.
		/// </summary>
		private ClanExpansionEventCompositeInfo _previousInfo;
		private ClanExpansionEventCompositeInfo _currentInfo;
		/// <summary>
		/// Handles of pending requests, released with Holder.SafeRelease when the reply arrives or
		/// the screen hides.
		/// </summary>
		private Holder _getInfoHolder;
		private Holder _donationHolder;

		protected override void Start()
		{
			base.Start();
			_firstPackButton.SetupLoading();
			_secondPackButton.SetupLoading();
			SetupBuyButtonLoading();

			ReloadInfo();
		}

		protected override void OnShowActions()
		{
			base.OnShowActions();
			_firstPackButton.OnDonationRequested += OnDonationClicked;
			_secondPackButton.OnDonationRequested += OnDonationClicked;
			MailMessenger.Subscribe(this);
		}

		protected override void OnHideActions()
		{
			MailMessenger.Unsubscribe(this);
			_firstPackButton.OnDonationRequested -= OnDonationClicked;
			_secondPackButton.OnDonationRequested -= OnDonationClicked;
			Holder.SafeRelease(ref _donationHolder);
			Holder.SafeRelease(ref _getInfoHolder);
			base.OnHideActions();
		}

		/// <summary>
		/// Snaps the bar to its final ratio and re-enables the buttons in case a progress animation
		/// was cut off by disabling; nothing is needed before any info has loaded.
		/// </summary>
		private void OnDisable()
		{
			if(_currentInfo == null)
			{
				return;
			}

			ForceFinishCoroutine();
		}

		private void ReloadInfo()
		{
			Player.LoadLightInfo(null, null);
			_getInfoHolder = new SimpleHolder();
			// The loading splash is shown only when GetEventInfo returns false; OnInfoLoaded hides
			// it again.
			if (!MenuContext.ClanExpansionEventService.GetEventInfo(_getInfoHolder, OnInfoLoaded))
			{
				MenuContext.CoreGameUI.ShowLoadingSplash(true);
			}
		}

		private void OnInfoLoaded(ClanExpansionEventCompositeInfo info)
		{
			MenuContext.CoreGameUI.HideLoadingSplash();
			Holder.SafeRelease(ref _getInfoHolder);

			// On the first load both fields hold the same info, so the coroutine sets the bar
			// directly instead of animating it.
			_previousInfo = _currentInfo ?? info;
			_currentInfo = info;

			var state = RefreshState();
			switch (state)
			{
				case State.InProcess:
				case State.Maximum:
					SetupSubPanels();
					SetupBuyButton();
					break;
				case State.Invalid:
					// Null info, or info without Info, closes the screen.
					OnBackButtonClick();
					break;
			}
		}

		private State RefreshState()
		{
			// Stays 0 when the info has no current state, so the label shows zero progress.
			var currentCount = 0L;
			if (_currentInfo == null || _currentInfo.Info == null)
			{
				_progressPanel.SetActive(false);
				_maximumPanel.SetActive(false);
				_buyPanel.SetActive(false);
				_buyCurrencyPanel.SetActive(false);
				return State.Invalid;
			}

			if (_currentInfo.Info.CurrentState != null)
			{
				currentCount = _currentInfo.Info.CurrentState.Exp;
				_capacity.text = _currentInfo.Info.CurrentState.Capacity.ToString();
			}

			if (_currentInfo.Info.NextStateRequirements != null)
			{
				var total = _currentInfo.Info.NextStateRequirements.Exp;
				_progressLabel.text = string.Format(_counterFormat, currentCount, total);
				// A coroutine can't be started on an inactive object, so the bar isn't animated
				// then.
				if (isActiveAndEnabled)
				{
					StartCoroutine(ProgressAnimationCoroutine());
				}

				_progressPanel.SetActive(true);
				_maximumPanel.SetActive(false);
				_buyPanel.SetActive(true);
				_buyCurrencyPanel.SetActive(true);

				return State.InProcess;
			}

			// No next requirements means the maximum level is reached: the bar is full and the
			// label shows only the current experience.
			_progressPanel.SetActive(true);
			_progressLabel.text = currentCount.ToString();
			_progress.value = 1f;
			_maximumPanel.SetActive(true);
			_buyPanel.SetActive(false);
			_buyCurrencyPanel.SetActive(false);

			return State.Maximum;
		}

		public void OnBackButtonClick()
		{
			MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen(true);
		}

		public void OnBuyCurrencyButtonClick()
		{
			if (_currentInfo != null)
			{
				ShowBankForPack(_currentInfo.FirstPack);
			}
		}

		public void OnInfoButtonClick()
		{
			// Reads the loaded info without null checks, so this relies on OnInfoLoaded having
			// stored info that has a current state.
			var info = _currentInfo.Info;
			ClanExpansionInfoPopup.Create(info.Progression, info.CurrentState.Exp, info.CurrentState.Capacity);
		}

		private void SetupSubPanels()
		{
			SetupGenericCurrenciesPanelMailMessage mailMessage;
			// The currency panel lists both pack currencies, only the first pack's currency, or
			// none, depending on which packs exist.
			if (_currentInfo.SecondPack != null)
			{
				mailMessage = new SetupGenericCurrenciesPanelMailMessage(true, new Price.CurrencyType[]
				{
					Price.CurrencyType.Generic(_currentInfo.FirstPack.Currency),
					Price.CurrencyType.Generic(_currentInfo.SecondPack.Currency)
				});
			}
			else if (_currentInfo.FirstPack != null)
			{
				mailMessage = new SetupGenericCurrenciesPanelMailMessage(true, new Price.CurrencyType[]
				{
					Price.CurrencyType.Generic(_currentInfo.FirstPack.Currency)
				});
			}
			else
			{
				mailMessage = new SetupGenericCurrenciesPanelMailMessage(true);
			}
			MailMessenger.AddMessageToInbox(mailMessage);
		}

		private void OnDonationClicked(ClanExpansionPrice pack)
		{
			Price price = CreatePriceForPack(pack);
			// The local wallet is checked first; if it is short, the bank opens and no request is
			// sent.
			if (!MenuContext.Wallet.HaveEnoughMoney(price))
			{
				ShowBankForPack(pack);
				return;
			}

			// Pack buttons show waiting and every button is disabled until OnDonated runs.
			SetupState(false);
			_donationHolder = MenuContext.ClanExpansionEventService.Donate(pack, (info, error) => OnDonated(pack, info, error));
		}

		private void OnDonated(ClanExpansionPrice usedPack, ClanExpansionEventCompositeInfo info, ResponseError? responseError)
		{
			Holder.SafeRelease(ref _donationHolder);

			// Buttons are re-enabled before the reply is handled. A successful reply then goes
			// through OnInfoLoaded, whose animation disables them again until it ends.
			SetupState(true);

			bool isInfoCorrect = info != null;
			if (isInfoCorrect)
			{
				OnInfoLoaded(info);
			}
			else if(responseError.HasValue)
			{
				switch(responseError.Value)
				{
					// The server can still report a shortage after the local check passes, so the
					// bank is opened for the pack that was used.
					case ResponseError.CLAN_EXPANSION_EVENT__NO_MONEY:
						ShowBankForPack(usedPack);
						break;
					case ResponseError.CLAN_EXPANSION_EVENT__CAPACITY_MAXIMUM:
						// Once the popup is confirmed, the info is reloaded to show the capped
						// state.
						UniversalPopup.CreateOkWithUnclickableBackground(Localization.GetText("events/halloween/popup_error_maxclancapacity", false), ReloadInfo);
						break;
					default:
						UniversalPopup.CreateOkWithUnclickableBackground(Localization.GetText("squad/unknown", false), delegate { });
						break;
				}
			}
		}

		private Price CreatePriceForPack(ClanExpansionPrice pack)
		{
			Price.CurrencyType currencyType = Price.CurrencyType.Generic(pack.Currency);
			// Builds a price with a single entry: the pack's currency mapped to its amount.
			Price price = new Price()
			{
				Money =
				{
					{ currencyType, pack.Price }
				}
			};

			return price;
		}

		private void ShowBankForPack(ClanExpansionPrice pack)
		{
			// A null pack does nothing, for example when the buy button is pressed with no first
			// pack.
			if (pack != null)
			{
				MenuContext.BuyCurrencySignal.Dispatch(Price.CurrencyTypeByString(pack.Currency));
			}
		}

		private void SetupState(bool idle)
		{
			if (idle)
			{
				SetupPacks();
			}
			else
			{
				_firstPackButton.SetupWaiting();
				_secondPackButton.SetupWaiting();
			}

			// Every listed button follows the same idle flag.
			foreach (Button button in _buttons)
			{
				button.interactable = idle;
			}
		}

		private void SetupBuyButtonLoading()
		{
			_buyCurrencyThrobber.gameObject.SetActive(true);
			_buyCurrencyText.text = string.Empty;
			_buyCurrencyIcon.gameObject.SetActive(false);
		}

		private void SetupBuyButton()
		{
			if (_currentInfo.FirstPack != null)
			{
				_buyCurrencyPanel.SetActive(true);
				_buyCurrencyThrobber.gameObject.SetActive(false);
				_buyCurrencyIcon.gameObject.SetActive(true);
				var currency = _currentInfo.FirstPack.Currency;
				ChangeIconById.Change(currency, _buyCurrencyIcon.gameObject);
				// The label is the localized "Buy" text, a line break, and the currency's
				// localized name.
				_buyCurrencyText.text = Localization.GetText("Buy", true) + "\n" + CurrencyLocalizationUtils.GetLocalizedName(currency, true);
			}
			else
			{
				_buyCurrencyPanel.SetActive(false);
			}
		}

		private void SetupPacks()
		{
			SetupPack(_currentInfo.FirstPack, _firstPackButton);
			SetupPack(_currentInfo.SecondPack, _secondPackButton);
		}

		private void SetupPack(ClanExpansionPrice pack, ClanExpansionDonateButton button)
		{
			if (pack != null)
			{
				button.gameObject.SetActive(true);
				button.Setup(pack);
			}
			else
			{
				// A missing pack hides its button instead of leaving stale data on it.
				button.gameObject.SetActive(false);
			}
		}

		private void ForceFinishCoroutine()
		{
			if (_currentInfo != null && _currentInfo.Info != null && _currentInfo.Info.CurrentState != null && _currentInfo.Info.NextStateRequirements != null)
			{
				// For example, 30 experience toward 120 sets the bar to 0.25.
				_progress.value = 1.0f * _currentInfo.Info.CurrentState.Exp / _currentInfo.Info.NextStateRequirements.Exp;
			}

			SetupState(true);
		}

		private IEnumerator ProgressAnimationCoroutine()
		{
			SetupState(false);
			// These reads assume both infos have a current state and next requirements;
			// RefreshState starts the coroutine only when the current one has requirements.
			var prevExp = _previousInfo.Info.CurrentState.Exp;
			var prevTarget = _previousInfo.Info.NextStateRequirements.Exp;
			var currentExp = _currentInfo.Info.CurrentState.Exp;
			var currentTarget = _currentInfo.Info.NextStateRequirements.Exp;
			if (prevExp != currentExp)
			{
				// A changed threshold means a level was crossed: the bar fills to 1, plays the
				// clip, resets to 0, then climbs to the new ratio. For example, 80/100 becoming
				// 20/150 runs 0.8 to 1, then 0 to about 0.13.
				bool needContinue = currentTarget != prevTarget;
				float converted = 1.0f * currentExp / currentTarget;
				float value = _progress.value;
				if (needContinue)
				{
					while (_progress.value < 1.0f)
					{
						yield return null;
						// Each frame adds the gap measured at the start times the frame time, so
						// each leg takes about one second however far it moves.
						_progress.value += (1.0f - value) * Time.deltaTime;
					}

					_animation.Play(_animationClip.name);
					_progress.value = 0;
					value = _progress.value;
				}

				while (_progress.value < converted)
				{
					yield return null;
					_progress.value += (converted - value) * Time.deltaTime;
				}
			}
			else
			{
				// Unchanged experience sets the bar directly without animation.
				_progress.value = 1.0f * currentExp / currentTarget;
			}

			SetupState(true);
		}

		public void MailReceived(ClanExpansionFinishedMailMessage message)
		{
			OnBackButtonClick();
		}

		private enum State
		{
			Invalid,
			InProcess,
			Maximum
		}
	}
}
