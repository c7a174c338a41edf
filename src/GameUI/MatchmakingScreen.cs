/*
 * Back cancels matchmaking through the assigned matchmaking UI instead of going to the previous
 * screen.
 */
using UnityEngine;

namespace GameUI
{
    public class MatchmakingScreen : UIScreen
    {
        [SerializeField] private BaseMatchmakingUI _matchmakingUI;
        [SerializeField] private bool _ignoreBackButton = false;

        public override void OnBackPressed()
        {
            _matchmakingUI.OnClickCancel();
        }
    }
}
