/*
 * Generic receiver for mail messages of one message type T.
 */
namespace Game.Mail
{
	public interface IMailSubscriber<T>
	{
		void MailReceived(T message);
	}
}
