/*
 * Wraps a matchmaking button: clicks forward to StartMatch, and showing the part calls
 * SetLocked(true), which copies that value straight into the button's interactable flag.
 */
using UnityEngine.UI;

namespace GameUI
{
    public class StartMatchScreenPart : BaseUIScreenPart
    {
        [UnityEngine.SerializeField] private StartMatchmakingButton startMatchButton;

        protected override void OnShowActions()
        {
            base.OnShowActions();
            SetLocked(true);
        }

        public void OnStartButtonClick()
        {
            startMatchButton.StartMatch();
        }

        public void SetLocked(bool value)
        {
            startMatchButton.Button.interactable = value;
        }
    }
}
