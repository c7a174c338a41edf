/*
 * Represents one social link shown through one of several styled button variants. Setup shows the
 * variant whose object name matches styleKey and hides the others. The whole object is hidden when
 * there is no link or no variant matches. A click on any variant dispatches OnClick.
 */
using BattleMechs.Client.Message;
using JetBrains.Annotations;
using Solvovel.App.Utils.Extensions;
using Solvovel.App.Utils.DisposableManagement;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace GameUI
{
    public class SocialButton : MonoBehaviour
    {
        [SerializeField]
        private Button[] _buttons;
        public readonly Signal OnClick = new Signal();

        [UsedImplicitly]
        private void Awake()
        {
            if (_buttons == null)
                return;

            foreach (var button in _buttons)
            {
                // Each listener is tied to this object's disposables, which OnDestroy releases.
                button.onClick.MapListener(OnClick.Dispatch).DisposeWith(this);
            }
        }

        public void Setup(ExternalLinks settings)
        {
            if (settings == null || string.IsNullOrEmpty(settings.link))
            {
                gameObject.SetActive(false);
                return;
            }

            var wasAtiveted = false;
            foreach (var button in _buttons)
            {
                var isNecessary = button.name == settings.styleKey;
                // If several buttons share the style name, only the first one is shown.
                button.gameObject.SetActive(!wasAtiveted && isNecessary);
                wasAtiveted |= isNecessary;
            }

            gameObject.SetActive(wasAtiveted);
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            this.DisposeBy();
        }
    }


}
