/*
 * Shows the WP currency only while the laboratory is enabled, and checks visibility again on each
 * player level-up. Its plus button opens the laboratory screen without sending the base buy
 * signal.
 */
using Game.UI;
using static Price;

namespace GameUI
{
    public class WPSubPanel : BaseSubPanel
    {
        protected override void Subscribe()
        {
            Player.playerLevelUpEvent += ActivateIfPossible;
            base.Subscribe();
        }

        protected override void Unsubscribe()
        {
            Player.playerLevelUpEvent -= ActivateIfPossible;
            base.Unsubscribe();
        }

        public override void OnPlusClick()
        {
            UIScreen.Show(ScreensManager.Screens.Laboratory, null);
        }

        protected override bool IsAvailable
        {
            get { return Player.LaboratoryIsEnabled; }
        }

        protected override CurrencyType GetCurrencyType()
        {
            return CurrencyType.WP;
        }
    }
}
