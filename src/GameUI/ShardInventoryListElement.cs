/*
 * Shows one inventory row for a shard type and the entity it builds. Setup stores the ids, sets
 * the icon and name, and calls FillProgress. FillProgress shows owned versus required shards and
 * picks one action button. Wallet mail for the same shard re-runs FillProgress. Finish buys the
 * entity as a mech or as equipment and shows a waiting animation until a callback comes back.
 * Those callbacks go through _buyHolder, which OnDestroy releases.
 */
using System.Linq;
using BattleMechs.Client.Message;
using Game.Core;
using UnityEngine;
using UnityEngine.UI;
using Game.Localization;
using Game.Mail;
using Game.Shards;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;

namespace GameUI
{
	public class ShardInventoryListElement : MonoBehaviour, IMailSubscriber<WalletShardsChangedMailMessage>
	{
		[SerializeField] 
		private Image _iconImage;

		[SerializeField] 
		private Text _titleText;

		[SerializeField] 
		private Text _currentText;

		[SerializeField] 
		private Text _priceText;

		[SerializeField] 
		private Text _lockedButtonText;

		[SerializeField] 
		private Slider _progressSlider;

		[Header("Buttons")]
		[SerializeField] 
		private Button _sellButton;

		[SerializeField] 
		private Button _buyButton;

		[SerializeField] 
		private Button _winButton;

		[SerializeField] 
		private Button _finishButton;

		[SerializeField] 
		private Button _lockedButton;

		[Header("Wait Animators")]
		[SerializeField] 
		private Animator _waitForResponseAnimator;


		private string _shardId;
		private string _entityClassId;
		private Holder _buyHolder;

		private void Awake()
		{
			// The subscription lasts from Awake to OnDestroy, so updates also arrive while the row
			// is inactive.
			MailMessenger.Subscribe(this);
		}

		private void OnDestroy()
		{
			MailMessenger.Unsubscribe(this);
			_buyHolder.SafeRelease();
		}

		public void Setup(string shardId, string entityClassId)
		{
			_shardId = shardId;
			_entityClassId = entityClassId;

			SpriteUtils.SetSprite(entityClassId, _iconImage.gameObject);
			PlayerContext.ShardsService.SetShardLocalizedName(_titleText, _shardId);

			FillProgress();
		}

		private void FillProgress()
		{
			var currentTournamentShard = PlayerContext.ShardsService.GetShardInfo(_shardId);
			var shardsCount = MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.Generic(_shardId));
			long requiredCount = currentTournamentShard.GetRequiredCount(_entityClassId);
			// For example, 30 of 50 shards gives a slider at 0.6 and a buy or win button. 50 of 50
			// hides the slider and shows Finish.
			var hasShardsCount = (shardsCount >= requiredCount);

			_currentText.text = shardsCount.ToString();
			_priceText.text = "/" + requiredCount;

			// All action buttons except Sell are hidden first, so that exactly one of them is
			// re-enabled below.
			HideButtons();

			if (hasShardsCount)
				_progressSlider.gameObject.SetActive(false);
			else
			{
				_progressSlider.gameObject.SetActive(true);
				_progressSlider.value = shardsCount / (float)requiredCount;
			}

			var requiredLevel = GarageUtils.GetMinRequiredLevel(_entityClassId);
			// Owning enough shards bypasses the level requirement, so a complete set can always be
			// finished.
			var hasRequiredLevel = Player.level >= requiredLevel || hasShardsCount;

			if (hasRequiredLevel)
			{
				if (hasShardsCount == false)
					SetIncompleteButtonState();
				else
					_finishButton.gameObject.SetActive(true);
			}
			else
				SetLockedByLevel(requiredLevel);
		}

		private void SetLockedByLevel(int requiredLvel)
		{
			_lockedButton.gameObject.SetActive(true);
			// The localized "NeedLvl" text is used as a format string with the level in place {0}.
			_lockedButtonText.text = string.Format(Localization.GetText("NeedLvl"), requiredLvel);
		}

		private void HideButtons()
		{
			_lockedButton.gameObject.SetActive(false);
			_finishButton.gameObject.SetActive(false);
			_buyButton.gameObject.SetActive(false);
			_winButton.gameObject.SetActive(false);
		}

		private void SetIncompleteButtonState()
		{
			_buyButton.gameObject.SetActive(false);
			var skus = PlayerContext.ShardsService.GetShardSkus(_shardId);
			SetupSkus(skus);
		}

		private void SetupSkus(System.Collections.Generic.List<string> skus)
		{
			// Purchasable SKUs show Buy; without them, Win appears only when gacha is available.
			if (skus.IsNullOrEmpty() == false)
			{
				_buyButton.gameObject.SetActive(true);
				_winButton.gameObject.SetActive(false);
			}
			else
			{
				_buyButton.gameObject.SetActive(false);
				_winButton.gameObject.SetActive(GachaAvailabilityUtils.IsGachaAvailable());
			}
		}

		public void OnSellClicked()
		{
			ShardsSellPopup.Create(_shardId);
		}

		public void OnBuyClicked()
		{
			ShardsBankPopup.Create(_shardId);
		}

		public void OnWinClicked()
		{
			UIScreen.Show(ScreensManager.Screens.PermanentGacha);
		}

		public void OnFinishClicked()
		{
			// The id counts as a mech if any server mech type has it; otherwise it is bought as
			// equipment.
			var entity = ShopMechsService.GetServerMechTypes().Any((x) => x.id == _entityClassId);
			var gameUIClass = MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType.ToString();

			// The waiting state is entered before the request, and both outcomes return to idle
			// through this holder.
			_buyHolder = new SimpleHolder();
			SetWaiting();
			if (entity)
			{
				var fullInfo = new MechFullInfo(_entityClassId, 1, 1, string.Empty);
				MenuContext.Mechs.BuyMech(fullInfo, -1, gameUIClass, 
					OnFinishFailed,
					() => OnFinishSuccess(_entityClassId));
			}
			else
			{
				var fullInfo = new EquipmentFullInfo(_entityClassId, 1, 1);
				MenuContext.Equipments.BuyItem(null, -1, fullInfo, gameUIClass, OnFinishFailed, () => OnFinishSuccess(_entityClassId));
			}
		}

		public void MailReceived(WalletShardsChangedMailMessage message)
		{
			// Changes to other shard currencies are ignored.
			if (_shardId == message.CurrencyId.TypeId)
				FillProgress();
		}

		private void OnFinishFailed()
		{
			_buyHolder.SafeDeliver(SetIdle);
		}

		private void OnFinishSuccess(string targetEntity)
		{
			ShardsRobotPurchasedPopup.Create(targetEntity);
			_buyHolder.SafeDeliver(SetIdle);
		}

		/// <summary>
		/// Only Sell, Finish and Buy are disabled while waiting; the Win and Locked buttons stay
		/// clickable.
		/// </summary>
		private void SetWaiting()
		{
			_waitForResponseAnimator.gameObject.SetActive(true);
			_waitForResponseAnimator.StartPlayback();
			_sellButton.enabled = false;
			_finishButton.enabled = false;
			_buyButton.enabled = false;
		}

		private void SetIdle()
		{
			_waitForResponseAnimator.gameObject.SetActive(false);
			_sellButton.enabled = true;
			_finishButton.enabled = true;
			_buyButton.enabled = true;
		}
	}
}
