/*
 * Festival popup notification that also reads a currency amount, a history id and a popup flag
 * from the inbox record's string dictionary. On a record change the base handler fills the shared
 * festival fields and runs the base ExtractProperties, because this class's ExtractProperties does
 * not override it. This class's own ExtractProperties then runs and reads its three keys.
 */
namespace Game.Inbox
{
	using GameUI;
	using MVCS.Services.Happenings;
	using Scripts.Utils;

    public class FestivalPopupBeforeCompensationNotification : FestivalPopupNotification
    {
        private const string CurrencyValueKey = "CurrencyValue";
        private const string HistoryIdKey = "FestivalCompensation";
        private const string ShowCompensationPopupKey = "ShowCompensationInbox";

        /// <summary>
        /// Stays true unless the record carries the flag key; a value that bool.TryParse rejects
        /// turns it false.
        /// </summary>
        private bool _showBeforeCompensationPopup = true;

        public FestivalPopupBeforeCompensationNotification(FestivalPopupMode mode) : base(mode)
        {
        }

        public bool ShowBeforeCompensationPopup
        {
            get { return _showBeforeCompensationPopup; }
        }

        public string HistoryId { get; set; }

        public int CurrencyValue { get; set; }

        protected override void OnInboxRecordChanged()
        {
            base.OnInboxRecordChanged();
            ExtractProperties();
        }

        protected void ExtractProperties()
        {
            string value;

            int currencyValue = 0;
            if (Notification.TryGetValue(CurrencyValueKey, out value))
            {
                int.TryParse(value, out currencyValue);
            }
            // A missing or unparseable amount yields 0.
            CurrencyValue = currencyValue;

            if (Notification.TryGetValue(HistoryIdKey, out value))
            {
                // A missing key leaves HistoryId as it was.
                HistoryId = value;
            }

            if (Notification.TryGetValue(ShowCompensationPopupKey, out value))
            {
                bool.TryParse(value, out _showBeforeCompensationPopup);
            }
        }
    }
}
