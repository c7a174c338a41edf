/*
 * Bank list entry for a real-money promo product. It shows title, discount, required level, the
 * store price of sku and an "original" price from fakeSku, and locks while the player's level is
 * below the requirement. The buy button first fetches active proposals; only a "WR_BIRTHDAY_OFFER"
 * proposal can keep it available, with promo ids 1 to 3 mapped to that proposal's show flags.
 * While enabled, it refreshes prices on product updates. After a registered purchase of its own
 * sku, it syncs the promo controller and applies the same rule again.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using ZENRIVAN.NativeServices;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class BankPromoListElement : MonoBehaviour, IMailSubscriber<ProductsUpdatedMailMessage>, IMailSubscriber<PurchaseRegisterSuccessMailMessage>
	{
		[SerializeField]
		private EquipmentRenderer _icon;

		[SerializeField]
		private Text _titleLabel;

		[SerializeField]
		private Text _normalPriceLabel;

		[SerializeField]
		private Text _priceLabel;

		[SerializeField]
		private Text _discountValueLabel;

		[SerializeField]
		private Text _requiredLevelLabel;

		[SerializeField]
		private GameObject _lock;

		private bool _available;

		private bool _prohibitByServer;

		private BankPromoPart.PromoElementInfo _elementInfo;

		private const string TryToBreakPromoLimit = "promo/error_no_more_purchases";

		private const string PromoLimit = "promo/purchase_limit_reached";

		private const string PlayerLevelTag = "profile/player_level";

		private const string NormalPriceTag = "special/lunar_original_price_text";

		public bool Available
		{
			get
			{
				return this._available;
			}
			set
			{
				// The setter also shows _lock whenever the element is unavailable, if a lock
				// object is assigned.
				this._available = value;
				if (this._lock != null)
				{
					this._lock.SetActive(!this._available);
				}
			}
		}

		private void OnEnable()
		{
			// Subscriptions follow the enabled state, so disabled elements receive no mail.
			MailMessenger.Subscribe<ProductsUpdatedMailMessage>(this);
			MailMessenger.Subscribe<PurchaseRegisterSuccessMailMessage>(this);
		}

		private void OnDisable()
		{
			MailMessenger.Unsubscribe<ProductsUpdatedMailMessage>(this);
			MailMessenger.Unsubscribe<PurchaseRegisterSuccessMailMessage>(this);
		}

		protected void OnDestroy()
		{
		}

		public void SetValues(BankPromoPart.PromoElementInfo info)
		{
			this._elementInfo = info;
			this.UpdateInfo();
		}

		private void UpdateInfo()
		{
			this._titleLabel.text = Localization.GetText(this._elementInfo.name, true);
			// Example: discount 30 is shown as "30%".
			this._discountValueLabel.text = string.Concat(this._elementInfo.discount, "%");
			this._requiredLevelLabel.text = string.Concat(this._elementInfo.requiredLevel, " ", Localization.GetText("profile/player_level", false));
			this.UpdatePrice();
			this.UpdateIcon(this._elementInfo.typeId);
			this.Available = Player.level >= this._elementInfo.requiredLevel;
		}

		private void UpdatePrice()
		{
			MoneyController.Product product = MoneyController.ProductBySku(this._elementInfo.sku);
			MoneyController.Product normalPriceProduct = MoneyController.ProductBySku(this._elementInfo.fakeSku);
			// "???" stands in while the store has no product for the sku; ProductsUpdated mail
			// calls this method again.
			this._priceLabel.text = (product != null ? product.LocalizedPrice : "???");
			string localizedPrice = (normalPriceProduct != null ? normalPriceProduct.LocalizedPrice : "???");
			this._normalPriceLabel.text = string.Concat(Localization.GetText("special/lunar_original_price_text", false), " ", localizedPrice);
		}

		public void ForceAvailability(ProposalMessage proposal)
		{
			// Below the required level nothing changes, so the level lock set in UpdateInfo wins.
			if (Player.level < this._elementInfo.requiredLevel)
			{
				return;
			}
			int promoId = this._elementInfo.id;
			// Ids 1, 2 and 3 read showFirstPromo, showSecondPromo and showThirdPromo. Any other id
			// returns and leaves Available and the label untouched.
			if (promoId != 1)
			{
				switch (promoId)
				{
					case 2:
						{
							this.Available = proposal.showSecondPromo;
							break;
						}
					case 3:
						{
							this.Available = proposal.showThirdPromo;
							break;
						}
					default:
						{
							return;
						}
				}
			}
			else
			{
				this.Available = proposal.showFirstPromo;
			}
			// Once a flag is applied, the level label shows the limit text whatever the flag's
			// value.
			if (this._requiredLevelLabel != null)
			{
				this._requiredLevelLabel.text = Localization.GetText("promo/purchase_limit_reached", true);
			}
		}

		public void OnBuyButtonClicked()
		{
			// Any error from the proposals request shows a no-connection popup whose action
			// reloads the player.
			ErrorCallback errorCallback = (int errCode, ResponseError err, ErrorMessage emsg) => {
				ErrorPopup.CreateNoConnection(() => Player.Reload());
			};
			RestApiClient.ProposalResource.Active(new Action<AllProposalsMessage>(this.BuyItemIfAvailable), errorCallback);
		}

		private void BuyItemIfAvailable(AllProposalsMessage allProposalsMessage)
		{
			bool hasActiveMechPromoCampaign = false;
			// Each matching proposal calls ForceAvailability, so with several matches the last one
			// decides.
			allProposalsMessage.proposals.ForEach((ProposalMessage proposal) => {
				if (proposal.type == "WR_BIRTHDAY_OFFER")
				{
					this.ForceAvailability(proposal);
					hasActiveMechPromoCampaign = true;
				}
			});
			if (!hasActiveMechPromoCampaign)
			{
				this.Available = false;
			}
			// Example: level met, id 2 and showSecondPromo false make Available false, so the
			// no-more-purchases popup appears and nothing is bought.
			if (!this.Available)
			{
				UniversalPopup.CreateSimple(Localization.GetText("promo/error_no_more_purchases", true), null);
				return;
			}
			string prevScreenName = MenuContext.CoreGameUI.UIRoot.ScreensManager.GetPrevScreenName();
			// The previous screen's name goes into the purchase payload.
			ApplicationContext.MoneyController.PurchaseProduct(MoneyController.ProductBySku(this._elementInfo.sku), new PurchasePayload(string.Empty, string.Empty, prevScreenName));
		}

		private void OnSyncFinished()
		{
			// Same rule as BuyItemIfAvailable, applied to the controller's current promo after
			// sync. A missing promo or missing info locks the element.
			if (MenuContext.PromoController.CurrentPromo == null || MenuContext.PromoController.CurrentPromo.Info == null)
			{
				this.Available = false;
				return;
			}
			ProposalMessage info = MenuContext.PromoController.CurrentPromo.Info;
			bool hasActiveMechPromoCampaign = false;
			if (info.type == "WR_BIRTHDAY_OFFER")
			{
				hasActiveMechPromoCampaign = true;
				this.ForceAvailability(info);
			}
			if (!hasActiveMechPromoCampaign)
			{
				this.Available = false;
			}
		}

		public void OnInfoButtonClicked()
		{
			if (!this._elementInfo.isEquip)
			{
				UniversalPopup.CreateSimple((new MechFullInfo(this._elementInfo.typeId, 1, 1, string.Empty)).Description, null);
			}
			else
			{
				UniversalPopup.CreateSimple((new EquipmentFullInfo(this._elementInfo.typeId, 1, 1)).Description, null);
			}
		}

		private void UpdateIcon(string typeId)
		{
			if (!string.IsNullOrEmpty(typeId))
			{
				if (this._elementInfo.isEquip)
				{
					this._icon.RenderEquipment(typeId);
				}
				else
				{
					this._icon.RenderMech(typeId, null, this._elementInfo.equipmentIds);
				}
			}
		}

		public void MailReceived(ProductsUpdatedMailMessage message)
		{
			this.UpdatePrice();
		}

		public void MailReceived(PurchaseRegisterSuccessMailMessage message)
		{
			// Purchases of other products are ignored.
			if (message.Product.Sku != this._elementInfo.sku)
			{
				return;
			}
			if (MenuContext.PromoController != null)
			{
				MenuContext.PromoController.Sync(new Action(this.OnSyncFinished), null);
			}
		}
	}
}
