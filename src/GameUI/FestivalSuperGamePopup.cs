/*
 * Popup loaded from its prefab path; it has no behavior of its own beyond the Window base.
 */
using BattleMechs.Client.Message;
using Solvovel.App.Utils;
using UnityEngine;

namespace GameUI
{
    public class FestivalSuperGamePopup : Window
    {
        private const string PrefabPath = "UI/Popups/FestivalSuperGamePopup";

        /// <summary>
        /// Returns the FestivalSuperGamePopup component found on the instantiated prefab.
        /// </summary>
        public static FestivalSuperGamePopup Create()
        {
            FestivalSuperGamePopup componenet = UIUtils.InstantinateElement(PrefabPath).GetComponent<FestivalSuperGamePopup>();

            return componenet;
        }
    }
}
