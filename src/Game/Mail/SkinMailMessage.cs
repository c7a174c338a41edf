/*
 * Mail messages that carry a SkinListElement and use immediate-notification storage. Every
 * subclass seeds its message id from the base type name. The subclasses differ only in runtime
 * type, which subscribers test to tell selection, purchase and equip apart.
 */
namespace Game.Mail
{
	public class SkinMailMessage : MailMessage
	{
		public SkinMailMessage(SkinListElement skin) : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(SkinMailMessage).ToString()))
		{
			SkinItem = skin;
		}

		public SkinListElement SkinItem { get; private set; }
	}

	public class SkinSelectedMailMessage : SkinMailMessage
	{
		public SkinSelectedMailMessage(SkinListElement skin) : base(skin)
		{
		}
	}

	public class SkinBoughtMailMessage : SkinMailMessage
	{
		public SkinBoughtMailMessage(SkinListElement skin) : base(skin)
		{
		}
	}

	public class SkinEquipedMailMessage : SkinMailMessage
	{
		public SkinEquipedMailMessage(SkinListElement skin) : base(skin)
		{
		}
	}
}
