/*
 * Lists the screens on which a queued upgrade popup may appear.
 */
using GameUI;
using System;
using UnityEngine;

namespace MVCS.View.Upgrade
{
    public class UpgradePopupSettings : ScriptableObject
    {
        [SerializeField]
        private ScreensManager.Screens[] _screensMask = {};

        /// <summary>
        /// True only for screens in the mask; an empty mask allows none.
        /// </summary>
        public bool IsScreenAllowed(ScreensManager.Screens screen)
        {
            return Array.IndexOf(_screensMask, screen) >= 0;
        }
    }
}
