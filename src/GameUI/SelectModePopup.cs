/*
 * Popup that starts either a squad or a duel. Each button shows the loading splash and asks
 * DuelSquadUiService to join or create. When the request finishes, the splash is hidden and the
 * popup closes. The request handle is kept in _holder and released in OnDestroy.
 */
using Game.Core;

namespace GameUI
{
    public class SelectModePopup : Window
    {
        private Holder _holder;

        public static SelectModePopup Create()
        {
            var res = UIUtils.InstantinateElement("UI/Popups/SelectionModePopup").GetComponent<SelectModePopup>();
            return res;
        }

        public override void OnDestroy()
        {
            Holder.SafeRelease(ref _holder);
            base.OnDestroy();
        }

        public void OnCreateSquadClick()
        {
            MenuContext.CoreGameUI.ShowLoadingSplash(true);
            // The callback both hides the splash and closes the popup, which leads to OnDestroy
            // releasing _holder.
            _holder = MenuContext.DuelSquadUiService.SquadJoinOrCreate(() =>
            {
                MenuContext.CoreGameUI.HideLoadingSplash();
                Close();
            });
        }

        public void OnCreateDuelClick()
        {
            MenuContext.CoreGameUI.ShowLoadingSplash(true);
            _holder = MenuContext.DuelSquadUiService.DuelJoinOrCreate(() =>
            {
                MenuContext.CoreGameUI.HideLoadingSplash();
                Close();
            });
        }
    }
}
