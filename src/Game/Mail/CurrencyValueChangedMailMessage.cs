/*
 * Immediate-notification mail carrying a currency type with its current and target amounts; its id
 * is generated from the class's full type name.
 */
using Game.Mail;


namespace Game.Mail
{
	public class CurrencyValueChangedMailMessage : MailMessage
	{
		public CurrencyValueChangedMailMessage(Price.CurrencyType type, long current, long target)
			: base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(CurrencyValueChangedMailMessage).ToString()))
		{
			Type = type;
            Current = current;
            Target = target;
		}

		public Price.CurrencyType Type { get; private set; }
		public long Current { get; private set; }
        public long Target { get; private set; }
	}
}
