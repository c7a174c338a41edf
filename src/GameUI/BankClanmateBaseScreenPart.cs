/*
 * Base for a bank screen where the player buys products on behalf of a clanmate. SetClanmateData
 * stores the target before the screen is shown. Showing subscribes to product updates, lets the
 * subclass fill the product list and shows the clanmate's nickname; hiding unsubscribes. Clicking
 * an element buys that SKU's product with a payload carrying the clanmate id, battle id and
 * source.
 */
using static BattleMechs.Client.RestApiClient;
using Game.Core;
using Game.Mail;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public abstract class BankClanmateBaseScreenPart : BaseUIScreenPart,
        IMailSubscriber<ProductsUpdatedMailMessage>
    {
        [SerializeField]
        protected BaseInfoPanel bankInfoPanel;

        [SerializeField]
        protected BankLoginRequireController goToMarketController;

        [SerializeField]
        protected Text nickname;

        private string _clanmateId;
        private string _battleId;
        private string _source;
        private string _clanmateName;

        protected abstract void FillContent();

        protected override void OnShowActions()
        {
            base.OnShowActions();
            // The subscription lasts only while the screen is shown, so product updates refill the
            // list only on a visible screen.
            MailMessenger.Subscribe(this);

            FillContent();
            goToMarketController.UpdateState();
            nickname.text = _clanmateName;
        }

        protected override void OnHideActions()
        {
            MailMessenger.Unsubscribe(this);
            base.OnHideActions();
        }

        protected virtual void OnBankElementClicked(string sku, BankInfoElement element)
        {
            ApplicationContext.MoneyController.PurchaseProduct(MoneyController.ProductBySku(sku), new PurchasePayload(_clanmateId, _battleId, _source));
        }

        public void OnBackButtonClick()
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen();
        }

        public void SetClanmateData(string playerId, string playerName, string source, string battleId)
        {
            _clanmateId = playerId;
            _clanmateName = playerName;
            _battleId = battleId;
            _source = source;

            // With no source given, the name of the previously shown screen becomes the purchase
            // source.
            if (string.IsNullOrEmpty(_source))
            {
                _source = MenuContext.CoreGameUI.UIRoot.ScreensManager.GetPrevScreenName();
            }
        }

        public void MailReceived(ProductsUpdatedMailMessage message)
        {
            // Rebuilds the whole list so that prices and amounts follow the updated product data.
            FillContent();
        }
    }
}
