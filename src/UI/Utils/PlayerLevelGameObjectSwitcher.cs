/*
 * Switches its objects on only while the player's level is at least _minLevelToShow. The level is
 * checked once on Awake and again on every level-up message until the object is destroyed.
 */
namespace UI.Utils
{
    using Game.Mail;
    using UnityEngine;

    public class PlayerLevelGameObjectSwitcher : GameObjectSwitcher, IMailSubscriber<PlayerLevelUpMailMessge>
    {
        [SerializeField]
        private int _minLevelToShow;

        public void MailReceived(PlayerLevelUpMailMessge message)
        {
            SwitchGameObjects(Player.level >= _minLevelToShow);
        }

        private void Awake()
        {
            SwitchGameObjects(Player.level >= _minLevelToShow);

            MailMessenger.Subscribe<PlayerLevelUpMailMessge>(this);
        }

        private void OnDestroy()
        {
            MailMessenger.Unsubscribe<PlayerLevelUpMailMessge>(this);
        }
    }
}
