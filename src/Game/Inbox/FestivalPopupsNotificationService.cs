/*
 * Turns tracked "FESTIVAL" inbox records into festival popup wrappers and shows each one at most
 * once. CreateWrapper reads the popup mode from the record's string dictionary and picks the
 * matching subclass. TryShowPopup, called for every tracked popup after each collection update,
 * either creates the popup UI or asks the server to delete records whose popups can no longer
 * appear.
 */
using System.Collections.Generic;
using GameUI;

namespace Game.Inbox
{
    public class FestivalPopupsNotificationService : PopupsNotificationService<FestivalPopupNotification>
    {
        protected override FestivalPopupNotification CreateWrapper(IInboxRecord record)
        {
            FestivalPopupMode mode = FestivalPopupTypeExtractor.ExtractType(record.GetNotification<Dictionary<string, string>>());
            switch (mode)
            {
                case FestivalPopupMode.Announcement:
                    return new FestivalPopupAnnouncementNotification(mode);
                case FestivalPopupMode.Finish:
                    return new FestivalPopupFinishNotification(mode);
                case FestivalPopupMode.Start:
                    return new FestivalPopupStartNotification(mode);
                // Both compensation modes share one wrapper type; any unrecognised mode falls back
                // to the plain base wrapper.
                case FestivalPopupMode.FestivalCompensationReady:
                case FestivalPopupMode.FestivalCompensationDelayed:
                    return new FestivalPopupBeforeCompensationNotification(mode);
                default:
                    return new FestivalPopupNotification(mode);
            }
        }

        protected override bool IsTypeTracked(string type)
        {
            return type == "FESTIVAL";
        }

        protected override void TryShowPopup(FestivalPopupNotification popup)
        {
            // PopupIssued makes repeated update passes skip a popup that was already created.
            if (popup.PopupIssued)
                return;

            if (popup.CanShow())
            {
                FestivalPopupFactory.Create(popup);
                popup.PopupIssued = true;
            }
            else if (popup.IsOutdated())
                RemoveReadInbox(popup.Id);
        }
    }
}
