using Game.Mail;

namespace MVCS.Services
{
	/// <summary>
	/// Subscribes mail subscribers to the app's mail messenger.
	/// </summary>
	public interface IMailMessengerService
	{
		void Subscribe<T>(IMailSubscriber<T> subscriber) where T : MailMessage;

		void Unsubscribe<T>(IMailSubscriber<T> subscriber) where T : MailMessage;
	}
}
