using System.Diagnostics;
using Game.Core;
using Game.Mail;
using Newtonsoft.Json;
using UnityEngine;

namespace GameUI
{
    public class AppStoreInAppPromotionsController : Service, IMailSubscriber<ReceivedAppStorePaymentMailMessage>
    {
        private const string ShouldAddStorePaymentProductKey = "shouldAddStorePaymentProduct";

        #region OVERRIDE

        public override void Begin()
        {
            base.Begin();
        }

        public override void End()
        {
            MailMessenger.Unsubscribe<ReceivedAppStorePaymentMailMessage>(this);
        }

        public void MailReceived(ReceivedAppStorePaymentMailMessage message)
        {
            TryToShowConfirmationForPurchase();
        }

        #endregion

        #region PROMO

        public MoneyController.Product GetPromo()
        {
            if(!HasPromo())
            {
                return null;
            }
            
            var jsonPromoProduct = PlayerPrefs.GetString(ShouldAddStorePaymentProductKey);
            var promoProduct = JsonConvert.DeserializeObject<MoneyController.Product>(jsonPromoProduct);
            if (promoProduct != null)
            {
                promoProduct.Group = string.Empty;
            }
            else
            {
#if DEBUG
                UnityEngine.Debug.Log("PROMO ERROR: Promo product is null!");
#endif
            }
            
            return promoProduct;
        }

        [Conditional("UNITY_IOS")]
        [Conditional("UNITY_TVOS")]
        private void Init()
        {
            MailMessenger.Subscribe<ReceivedAppStorePaymentMailMessage>(this);
            TryToShowConfirmationForPurchase();
        }

        private void HandleInAppPromoPurchase()
        {
            if(!HasPromo())
            {
                return;
            }
            
            var product = GetPromo();
            if (product != null)
            {
                var payload = new PurchasePayload(string.Empty, string.Empty, "appstore");
                ApplicationContext.MoneyController.PurchaseProduct(product, payload);
            }

            RemovePromo();
        }

        private void TryToShowConfirmationForPurchase()
        {
            if(!HasPromo())
            {
                return;
            }

            AccountDetailsBuyPopup.Create(RemovePromo, HandleInAppPromoPurchase);
        }

        private void RemovePromo()
        {
            if(!HasPromo())
            {
                return;
            }
            
            PlayerPrefs.DeleteKey(ShouldAddStorePaymentProductKey);
            PlayerPrefs.Save();
        }

        private bool HasPromo()
        {
            return PlayerPrefs.HasKey(ShouldAddStorePaymentProductKey);
        }

        #endregion
    }
}
