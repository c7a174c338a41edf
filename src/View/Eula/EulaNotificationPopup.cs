/*
 * Popup for an EULA-related ResponseError. Create instantiates the prefab, derives the info text's
 * localization key from the error code, and returns a promise. ReadEula and AcceptEula close the
 * window and then resolve that promise with RequestContents or Accept.
 */
using BattleMechs.Client.Message;
using GameUI;
using RSG;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace View.Eula
{
    public class EulaNotificationPopup : Window
    {
        const string PrefabPath = "UI/Popups/Eula/EulaNotificationPopup";

        [SerializeField] LocalizationForUGUI _info;

        Promise<EulaUserAction> _promise = new Promise<EulaUserAction>();

        public static IPromise<EulaUserAction> Create(ResponseError code)
        {
            var popup = UIUtils.InstantinateElement(PrefabPath).GetComponent<EulaNotificationPopup>();
            // The key is the prefix eula/ followed by the code's name in lower case. It is skipped
            // when no info component is assigned.
            popup._info.May(t => t.Key = string.Format("eula/{0}", code.ToString().ToLowerInvariant()));
            return popup._promise;
        }

        public void ReadEula()
        {
            HandleUserAction(EulaUserAction.RequestContents);
        }

        public void AcceptEula()
        {
            HandleUserAction(EulaUserAction.Accept);
        }

        void HandleUserAction(EulaUserAction action)
        {
            // The window closes first, then the promise is resolved with the chosen action.
            Close();
            _promise.Resolve(action);
        }
    }
}
