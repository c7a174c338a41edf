/*
 * Lets the player sell a chosen number of one shard for currency. Start gets the shard's price,
 * and Fill reads the wallet count as the limit for the count. RecalculatePrice shows the total and
 * updates the button states. Plus and minus change the count in steps of DefaultDiff, clamped to
 * zero and the wallet count. A sale disables the controls and keeps a Holder for the request. The
 * response resets the count to zero, and OnHide releases the holder. Wallet-change mail for this
 * shard runs Fill again.
 */
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Shards;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class ShardsSellPopup : Window, IMailSubscriber<WalletShardsChangedMailMessage>
	{
		private const string PopupPrefabPath = "UI/Popups/Shards/ShardsSellPopup";
		/// <summary>
		/// Step size for both the plus and minus buttons.
		/// </summary>
		private const int DefaultDiff = 10;
		
		[Header("Buttons")]
		[SerializeField]
		private Button _plusButton;
		[SerializeField]
		private Button _minusButton;
		[SerializeField]
		private Button _okButton;

		[Header("Wait Animators")]
		[SerializeField]
		private Animator _waitForResponseAnimator;

		[Header("Fields")]
		[SerializeField]
		private Text _selectedCountText;
		[SerializeField]
		private ChangeIconById _currentPriceImage;
		[SerializeField]
		private Text _currentShardsText;
		[SerializeField]
		private Text _currentPriceText;
		[SerializeField]
		private Text _totalShardsCountText;
		[SerializeField]
		private Text _shardTitleText;
		[SerializeField]
		private Image _shardIconImage;

		private string _shardId;
		/// <summary>
		/// Number chosen for sale; plus and minus keep it within 0 and _maxCountToSell at the time
		/// they are pressed.
		/// </summary>
		private int _currentCountToSell;
		private int _maxCountToSell;
		private Price _price;

		private Holder _holder;

		public static ShardsSellPopup Create(string shardId)
		{
			var popup = UIUtils.InstantinateElement(PopupPrefabPath);
			var popupComponent = popup.GetComponent<ShardsSellPopup>();
			popupComponent.Setup(shardId);
			return popupComponent;
		}

		public void Setup(string shardId)
		{
			_shardId = shardId;
		}

		public override void Start()
		{
			base.Start();
			Price price = PlayerContext.ShardsService.GetShardServerInfo(_shardId);
			SetupPrice(price);
		}

		public override void OnStateUpdateToShown()
		{
			base.OnStateUpdateToShown();
			MailMessenger.AddMessageToInbox(
					new OptionalResourceMailMessage(new []{Price.CurrencyType.Generic(_shardId)}));
		}

		private void OnEnable()
		{
			MailMessenger.Subscribe<WalletShardsChangedMailMessage>(this);
		}

		private void OnDisable()
		{
			MailMessenger.Unsubscribe<WalletShardsChangedMailMessage>(this);
		}

		private void SetupPrice(Price price)
		{
			_price = price;
			Fill();
		}

		private void Fill()
		{
			// The wallet count is narrowed to int and becomes the upper limit for plus.
			_maxCountToSell = (int)MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.Generic(_shardId));
			_totalShardsCountText.text = _maxCountToSell.ToString();
			PlayerContext.ShardsService.SetShardLocalizedName(_shardTitleText, _shardId);
			RecalculatePrice();
			PlayerContext.ShardsService.SetSpriteForShard(_shardId, _shardIconImage);
		}

		private void RecalculatePrice()
		{
			_currentShardsText.text = _currentCountToSell.ToString();
			// A missing currency counts as 0. Soft price wins when positive, otherwise hard; if
			// neither is positive, the icon and price text stay unchanged.
			long softPrice = _price.Money.GetValueOrDefault(Price.CurrencyType.SOFT);
			long hardPrice = _price.Money.GetValueOrDefault(Price.CurrencyType.HARD);
			if (softPrice > 0)
			{
				ChangeIconById.Change("sc", _currentPriceImage.gameObject);
				// Total is unit price times count, e.g. soft price 5 and 20 shards show "100".
				_currentPriceText.text = (softPrice * _currentCountToSell).ToString();
			}
			else if (hardPrice > 0)
			{
				ChangeIconById.Change("hc", _currentPriceImage.gameObject);
				_currentPriceText.text = (hardPrice * _currentCountToSell).ToString();
			}

			ActualizeSellButtonState();
			ActualizePlusMinusButtonsState();
		}

		public void OnMinusClicked()
		{
			_currentCountToSell -= DefaultDiff;
			// For example, 5 minus 10 gives -5, which is clamped to 0.
			_currentCountToSell = Mathf.Max(_currentCountToSell, 0);
			RecalculatePrice();
		}

		public void OnPlusClicked()
		{
			_currentCountToSell += DefaultDiff;
			// For example, with 25 owned, 20 plus 10 is clamped to 25, so the steps run 0, 10, 20,
			// 25.
			_currentCountToSell = Mathf.Min(_maxCountToSell, _currentCountToSell);
			RecalculatePrice();
		}

		public void OnSellClicked()
		{
			// Selling zero is ignored, so the request is never sent with an empty count.
			if (_currentCountToSell <= 0)
			{
				return;
			}

			SetWaiting();
			_holder = PlayerContext.ShardsService.SellShard(_shardId, _currentCountToSell, response =>
			{
				// The UI is only updated when the holder check passes; OnHide releases the same
				// holder.
				if (_holder.SafeCheck())
				{
					SetIdle();
					// The count is reset after SetIdle, and RecalculatePrice then applies the
					// button states again for the zero count.
					_currentCountToSell = 0;
					RecalculatePrice();
				}
			});
		}
		
		public void MailReceived(WalletShardsChangedMailMessage message)
		{
			// Only changes to this shard's currency refresh the limit and the display.
			if (_shardId == message.CurrencyId.TypeId)
			{
				Fill();
			}
		}

		public override void OnHide()
		{
			// The pending sale's holder is released before the window hides.
			_holder.SafeRelease();
			base.OnHide();
		}

		/// <summary>
		/// All three buttons are locked and the spinner is shown while the sale request is pending.
		/// </summary>
		private void SetWaiting()
		{
			_okButton.interactable = false;
			_minusButton.interactable = false;
			_plusButton.interactable = false;
			_waitForResponseAnimator.gameObject.SetActive(true);
			_waitForResponseAnimator.StartPlayback();
		}

		private void SetIdle()
		{
			ActualizeSellButtonState();
			ActualizePlusMinusButtonsState();
			_minusButton.interactable = true;
			_plusButton.interactable = true;
			_waitForResponseAnimator.gameObject.SetActive(false);
		}

		private void ActualizePlusMinusButtonsState()
		{
			// Minus works only above zero, and plus works only below the owned count.
			_minusButton.interactable = _currentCountToSell > 0;
			_plusButton.interactable = _currentCountToSell < _maxCountToSell;
		}

		private void ActualizeSellButtonState()
		{
			_okButton.interactable = _currentCountToSell > 0;
		}
	}
}
