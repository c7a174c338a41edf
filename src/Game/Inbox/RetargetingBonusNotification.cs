/*
 * Inbox object whose fields are read out of the record's notification dictionary each time the
 * inbox record changes. It copies the transaction fields (inbox id, payload and signature) and,
 * when both currency keys are present, the currency name and value. All of these are taken as
 * strings. PopupIssued is set by the popup service so one notification opens at most one popup.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;

namespace Game.Inbox
{
    public class RetargetingBonusNotification : InboxObject
    {
        private const string PayloadSettingsKey = "payload";
        private const string SignatureSettingsKey = "signature";
        private const string InboxIdSettingsKey = "inboxId";

        private const string CurrencyNameKey = "CurrencyName";
        private const string CurrencyValueKey = "CurrencyValue";
        public string CurrencyValue;
        public string CurrencyType;

        public bool PopupIssued { get; set; }

        /// <summary>
        /// Null while there is no inbox record; otherwise the record's notification read as a
        /// string-keyed dictionary.
        /// </summary>
        public Dictionary<string, object> Notification
        {
            get
            {
                return InboxRecord == null
                ? null
                : InboxRecord.GetNotification<Dictionary<string, object>>();
            }
        }

        public GarageReward Reward { get; set; }
        public string Payload { get; set; }
        public string ProfileServerInboxId { get; set; }
        public string Signature { get; set; }
        public bool CorrectTransactionInfo { get; set; }

        protected override void OnInboxRecordChanged()
        {
            base.OnInboxRecordChanged();
            ExtractProperties();
        }

        protected virtual void ExtractProperties()
        {
            object inboxIdObj, payloadObj, signatureObj;
            // The non-short-circuit | runs all three lookups, so every out variable gets assigned.
            // CorrectTransactionInfo becomes true when at least one of the three keys is present.
            CorrectTransactionInfo =
                Notification.TryGetValue(InboxIdSettingsKey, out inboxIdObj)
                | Notification.TryGetValue(PayloadSettingsKey, out payloadObj)
                | Notification.TryGetValue(SignatureSettingsKey, out signatureObj);
            // The as-casts give null for a missing key or for a value that is not a string.
            ProfileServerInboxId = inboxIdObj as string;
            Payload = payloadObj as string;
            Signature = signatureObj as string;

            object currencyTypeObj, currencyValueObj;
            // Both currency keys must exist. If either is missing, CurrencyType and CurrencyValue
            // keep their earlier values.
            if (Notification.TryGetValue(CurrencyNameKey, out currencyTypeObj)
                && Notification.TryGetValue(CurrencyValueKey, out currencyValueObj))
            {
                CurrencyType = currencyTypeObj as string;
                CurrencyValue = currencyValueObj as string;
            }
        }
    }
}
