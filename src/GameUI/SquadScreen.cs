/*
 * Back calls leave-squad on the first child part, which must be a SquadUI.
 */
namespace GameUI
{
    public class SquadScreen : UIScreen
    {
        public override void OnBackPressed()
        {
            SquadUI squadUI = _childParts[0] as SquadUI;
            squadUI.OnLeaveSquadButtonClick();
        }
    }
}
