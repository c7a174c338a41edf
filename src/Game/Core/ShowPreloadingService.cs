/*
 * Shows a background prefab while the menu level loads and removes it when a screen fade-in
 * starts. ShowLoadingBg creates at most one instance and only for level "Menu"; the fade-in
 * message destroys it and clears the field so a later load can create it again.
 */
using Game.Mail;
using UnityEngine;

namespace Game.Core
{
    public class ShowPreloadingService : Service, IMailSubscriber<ScreenFadeInStartedMessage>
    {
        const string _gameBgPath = "UI/gamebg";
        const string _menuScene = "Menu";

        private GameObject _logoShower = null;

        public override void Begin()
        {
            MailMessenger.Subscribe<ScreenFadeInStartedMessage>(this);
        }

        public override void End()
        {
            MailMessenger.Unsubscribe<ScreenFadeInStartedMessage>(this);
        }

        public void ShowLoadingBg(string levelName)
        {
            if (string.Equals(levelName, _menuScene) && _logoShower == null)
            {
                _logoShower = Object.Instantiate(Resources.Load(_gameBgPath)) as GameObject;
            }
        }

        public void MailReceived(ScreenFadeInStartedMessage message)
        {
            Debug.LogFormat("[LogoShower] Remove Logo Shower");
            Object.Destroy(_logoShower);
            _logoShower = null;
        }
    }
}
