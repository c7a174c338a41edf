/*
 * Base festival popup model for the inbox. On each inbox record change it reads the festival id,
 * the transition and happening types, an optional start bonus, and the show and hide times from
 * the record's string dictionary. CanShow, IsOutdated and TimeLeft compare those times with the
 * current server time. Subclasses override ExtractProperties, which runs last in the change
 * handler, to read further keys.
 */
namespace Game.Inbox
{
    using System.Collections.Generic;
    using GameUI;
    using static Price;
    using Scripts.Utils;
    using UnityEngine;
    using MVCS.Services.Happenings;

#pragma warning disable 659
    public class FestivalPopupNotification : InboxObject
#pragma warning restore 659
    {
        private const string FestivalIdKey = "happeningId";

        private const string StartBonusValueKey = "startBonusValue";

        private const string StartBonusTypeKey = "startBonusType";

        private const string ShowPopupTime = "ShowAt";

        private const string HidePopupTime = "HideAt";

        private const string TransitionTypeKey = "TransitionKey";

        private const string HappeningTypeKey = "happeningType";

        /// <summary>
        /// Stays CurrencyCount.Void unless the record holds a start bonus amount that parses as a
        /// long.
        /// </summary>
        public CurrencyCount StartBonus = CurrencyCount.Void;

        public FestivalPopupNotification(FestivalPopupMode mode)
        {
            Mode = mode;
        }

        public string FestivalId { get; set; }

        public HappeningPreset.Type TransitionType { get; set; }

        public HappeningPreset.Type HappeningType { get; set; }

        public long HideAt { get; set; }

        public long ShowAt { get; set; }

        public bool IsPermanent
        {
            get
            {
                return HappeningType == HappeningPreset.Type.Permanent;
            }
        }

        public bool PopupIssued { get; set; }

        public FestivalPopupMode Mode { get; private set; }

        /// <summary>
        /// Read through InboxRecord on every access, and null while no record is attached.
        /// </summary>
        public Dictionary<string, string> Notification
        {
            get
            {
                return InboxRecord != null ? InboxRecord.GetNotification<Dictionary<string, string>>() : null;
            }  
        }

        protected override void OnInboxRecordChanged()
        {
            base.OnInboxRecordChanged();

            FestivalId = Notification.TryGetValue(FestivalIdKey, null);
            TransitionType = HappeningPreset.FromString(Notification.TryGetValue(TransitionTypeKey, null));
            HappeningType = HappeningPreset.FromString(Notification.TryGetValue(HappeningTypeKey, null));

            ParseStartBonus();
            // Virtual call, so a subclass override reads its extra keys here after the base fields
            // are set.
            ExtractProperties();
        }

        protected virtual void ExtractProperties()
        {
            string value;

            long time = 0;
            if (Notification.TryGetValue(ShowPopupTime, out value))
            {
                long.TryParse(value, out time);
            }
            // A missing or unparseable show time becomes 0, so the popup may show from any time up
            // to HideAt.
            ShowAt = time;

            if (Notification.TryGetValue(HidePopupTime, out value))
            {
                // An unparseable hide time becomes 0, which makes CanShow false and IsOutdated
                // true for any positive server time.
                long.TryParse(value, out time);
            }
            HideAt = time;
        }

        private void ParseStartBonus()
        {
            var startBonusTypeStr = Notification.TryGetValue(StartBonusTypeKey, null);
            var startBonusAmountStr = Notification.TryGetValue(StartBonusValueKey, null);
            long startBonusAmount;
            // Only a parsable amount replaces the bonus, and the type string goes to
            // CurrencyType.Generic as it is. A failed parse leaves the previous StartBonus in
            // place.
            if (long.TryParse(startBonusAmountStr, out startBonusAmount))
            {
                StartBonus = new CurrencyCount(CurrencyType.Generic(startBonusTypeStr), startBonusAmount);
            }
        }

        public virtual bool CanShow()
        {
            long currentTime = ServerTimeUtils.currentServerTime;

            // Half-open window: with ShowAt 1000 and HideAt 5000 the popup shows for server times
            // 1000 through 4999. It stops at 5000, the same moment IsOutdated turns true.
            return currentTime >= ShowAt && currentTime < HideAt;
        }

        public virtual bool IsOutdated()
        {
            return ServerTimeUtils.currentServerTime >= HideAt;
        }

        public float TimeLeft()
        {
            long timeLeft = HideAt - ServerTimeUtils.currentServerTime;

            // The remainder is divided by 1000 and rounded up, so 1500 left gives 2 and 1 left
            // gives 1; at or past HideAt the result is 0.
            return timeLeft > 0 ? Mathf.Ceil(timeLeft / 1000f) : 0;
        }
    }
}
