/*
 * Wraps an inbox record for a festival start popup and copies three transaction fields (inbox id,
 * payload, signature) out of its notification whenever the record changes. The base class calls
 * OnInboxRecordChanged, which refreshes these properties, so they always mirror the latest record.
 * IsOutdated decides from the ShowAt/HideAt window on server time and from CanShow.
 */
using Game.Core;
using GameUI;

namespace Game.Inbox
{
    public class FestivalPopupStartNotification : FestivalPopupNotification
    {
        private const string InboxIdSettingsKey = "inboxId";
        private const string PayloadSettingsKey = "payload";
        private const string SignatureSettingsKey = "signature";

        public FestivalPopupStartNotification(FestivalPopupMode mode) : base(mode)
        {
        }

        public string Payload { get; set; }
        public string Signature { get; set; }
        public bool CorrectTransactionInfo { get; set; }
        public string ProfileServerInboxId { get; set; }

        protected override void OnInboxRecordChanged()
        {
            base.OnInboxRecordChanged();
            ExtractProperties();
        }

        /// <summary>
        /// Past HideAt the popup is always outdated; before ShowAt it never is, even if CanShow
        /// would fail; inside the window it is outdated exactly when it cannot be shown.
        /// </summary>
        public override bool IsOutdated()
        {
            if (ServerTimeUtils.currentServerTime >= HideAt)
                return true;

            if (ServerTimeUtils.currentServerTime < ShowAt)
                return false;

            return !CanShow();
        }

        protected virtual void ExtractProperties()
        {
            // The single | evaluates every lookup, so all three out variables are assigned;
            // CorrectTransactionInfo is true when at least one key is present, and a missing key
            // leaves its property at the type's default.
            CorrectTransactionInfo = Notification.TryGetValue(InboxIdSettingsKey, out var inboxId)
                                      | Notification.TryGetValue(PayloadSettingsKey, out var payload)
                                      | Notification.TryGetValue(SignatureSettingsKey, out var signature);

            ProfileServerInboxId = inboxId;
            Payload = payload;
            Signature = signature;
        }
    }
}
