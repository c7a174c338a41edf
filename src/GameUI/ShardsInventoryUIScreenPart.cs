using UnityEngine;
using Game.Core;
using UnityEngine.UI;

namespace GameUI
{

    public class ShardsInventoryUIScreenPart : BaseUIScreenPart
    {

        [SerializeField] private Button _chestButton;

        protected override void OnShowActions()
        {
            base.OnShowActions();
            // The chest button only appears while gacha is available, checked each time the screen
            // is shown.
            var isGachaAvailable = GachaAvailabilityUtils.IsGachaAvailable();
            _chestButton.gameObject.SetActive(isGachaAvailable);
        }

        public void HelpButtonClicked()
        {
            ShardsInfoPopup.Create();
        }

        public void HangarClicked()
        {
			
            var screenManager = MenuContext.CoreGameUI.UIRoot.ScreensManager;
            // Go back when the previous screen is part of the garage and the back navigation
            // works. Otherwise open the garage screen directly.
            if (screenManager.GetPrevScreen().IsGarageRelativeScreen() && screenManager.ShowPrevScreen(false))
            {
                return;
            }
			
			UIScreen.Show(ScreensManager.Screens.Garage);
        }

        public void OpenChestClicked()
        {
            UIScreen.Show(ScreensManager.Screens.PermanentGacha);
        }

    }

}
