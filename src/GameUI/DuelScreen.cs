/*
 * Makes the back button on the duel screen trigger the duel part's leave action whenever the
 * screen has child parts; with no child parts it uses the default back navigation.
 */
using UnityEngine;
using Game.Core;
using MVCS;
using GameUI;

namespace GameUI
{
    public class DuelScreen : UIScreen
    {
        public override void OnBackPressed()
        {
            if (_childParts.Count > 0)
            {
                // If there are child parts but none is a DuelScreenPart, back does nothing.
                BaseUIScreenPart duelPart = _childParts.Find(part => part is DuelScreenPart);
                if (duelPart != null)
                {
                    ((DuelScreenPart)duelPart).OnLeaveDuelButtonClick();
                }
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
