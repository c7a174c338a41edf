/*
 * Opens offer popups while this screen part is active. Activation subscribes to offer and popup
 * collection updates and checks at once, and each update runs the same check. Each check opens
 * every popup that is ready and has ShownCount 0, choosing the prefab path by PopupStyle.
 */
using BattleMechs.Client.Message.Popup;
using Game.Core;
using Game.Mail;
using GameUI;

namespace Game.Offers.UI
{
    public class OffersPopupPresenter : BaseUIScreenPart,
        IMailSubscriber<OfferCollectionUpdated>,
        IMailSubscriber<PopupCollectionUpdated>
    {
        public const string OldOffersPopupPath = "UI/Popups/OffersPopup";
        public const string NewOffersPopupPath = "UI/Popups/SpecialOfferPopup";

        public override void Activate()
        {
            base.Activate();
            MailMessenger.Subscribe<OfferCollectionUpdated>(this);
            MailMessenger.Subscribe<PopupCollectionUpdated>(this);
            ShowPopups();
        }

        public override void Deactivate()
        {
            // Stops further checks; popups already open are not closed here.
            MailMessenger.Unsubscribe<OfferCollectionUpdated>(this);
            MailMessenger.Unsubscribe<PopupCollectionUpdated>(this);
            base.Deactivate();
        }

        // IMailSubscriber implementation
        public void MailReceived(OfferCollectionUpdated message)
        {
            ShowPopups();
        }

        // IMailSubscriber implementation
        public void MailReceived(PopupCollectionUpdated message)
        {
            ShowPopups();
        }

        private void ShowPopups()
        {
            // ShownCount 0 skips popups already open, because OffersPopup.Create keeps the count
            // raised until close.
            var popups = MenuContext.OfferManager.Popups.FindAll(p => p.IsReadyToShow() && p.ShownCount == 0);
            for (var index = 0; index < popups.Count; index++)
            {
                ShowPopup(popups[index]);
            }
        }

        private void ShowPopup(Popup popup)
        {
            // Styles other than PlainScroll and BigBanner open nothing.
            switch (popup.PopupStyle)
            {
                case PopupStyle.PlainScroll:
                    OffersPopup.Create(OldOffersPopupPath, popup);
                    break;
                case PopupStyle.BigBanner:
                    OffersPopup.Create(NewOffersPopupPath, popup);
                    break;
            }
        }
    }
}
