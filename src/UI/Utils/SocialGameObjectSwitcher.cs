/*
 * Shows its objects only while the social user is signed in. The initial state comes from the
 * current authentication flag on Awake. An authentication success switches the objects on, and a
 * logout switches them off. Both subscriptions are made on Awake and removed on destroy.
 */
namespace UI.Utils
{
    using Game.Mail;
using static GCManager;
    using UnityEngine;

    public class SocialGameObjectSwitcher : GameObjectSwitcher, IMailSubscriber<SocialAuthenticateSuccessMessage>, IMailSubscriber<SocialLogOutSuccessMessage>
    {
        public void MailReceived(SocialAuthenticateSuccessMessage message)
        {
            SwitchGameObjects(true);
        }

        public void MailReceived(SocialLogOutSuccessMessage message)
        {
            SwitchGameObjects(false);
        }

        private void Awake()
        {
            SwitchGameObjects(Social.localUser.authenticated);

            MailMessenger.Subscribe<SocialAuthenticateSuccessMessage>(this);
            MailMessenger.Subscribe<SocialLogOutSuccessMessage>(this);
        }

        private void OnDestroy()
        {
            MailMessenger.Unsubscribe<SocialAuthenticateSuccessMessage>(this);
            MailMessenger.Unsubscribe<SocialLogOutSuccessMessage>(this);
        }
    }
}
