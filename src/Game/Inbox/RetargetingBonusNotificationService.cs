/*
 * Popup service for inbox records of type REWARD_FOR_OFFLINE. It wraps each record in a
 * RetargetingBonusNotification and opens a RetargetingBonusPopup at most once per wrapper.
 */
using GameUI;

namespace Game.Inbox
{
    public class RetargetingBonusNotificationService : PopupsNotificationService<RetargetingBonusNotification>
    {
        protected override RetargetingBonusNotification CreateWrapper(IInboxRecord record)
        {
            return new RetargetingBonusNotification();
        }

        protected override bool IsTypeTracked(string type)
        {
            return type == "REWARD_FOR_OFFLINE";
        }

        protected override void TryShowPopup(RetargetingBonusNotification popup)
        {
            // PopupIssued is set after Create, so later calls for the same wrapper do nothing. It
            // is set even if Create returned null.
            if (popup.PopupIssued)
            {
                return;
            }

            RetargetingBonusPopup.Create(popup);
            popup.PopupIssued = true;
        }
    }
}
