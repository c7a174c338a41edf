/*
 * Instance wrapper over the static MailMessenger subscribe and unsubscribe calls, so services can
 * receive it through injection.
 */
using Game.Mail;
namespace MVCS.Services
{
    public class MailMessengerService : IMailMessengerService
    {
        public void Subscribe<T>(IMailSubscriber<T> subscriber) where T : MailMessage
        {
            MailMessenger.Subscribe(subscriber);
        }
        public void Unsubscribe<T>(IMailSubscriber<T> subscriber) where T : MailMessage
        {
            MailMessenger.Unsubscribe(subscriber);
        }
    }
}
