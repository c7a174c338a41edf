/*
 * Keeps a battle-chest info panel in step with the battle-chest service. On register it links the
 * panel's open signal to the battle chests screen. It then either hides the panel when the service
 * reports battle chests as disabled, or passes the player's battle-chest summary to the view.
 */
using MVCS.Services.Chests;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Zenject;

namespace MVCS.View.Chest.Battle
{
    public class BattleChestsInfoPanelMediator : IMediator
    {
        [Inject] private BattleChestsInfoPanelView _view;
        [Inject] private IBattleChestService _chestService;
        [Inject] private Services.IScreenManager _screenManager;
        [Inject] private Services.Player.IPlayerService _playerService;

        public void OnRegister()
        {
            // The listener is tied to the view's disposables, so it is released when OnRemove
            // disposes the view.
            _view.OnOpenBattleChestsScreen.MapListener(OpenRegularChestsScreen).DisposeWith(_view);

            if (_chestService.BattleChestsEnabled)
            {
                OnChestStatusReceived(_playerService.FullPlayerData.BattleChestInfoLite);
            }
            else
            {
                _view.TrySetActive(false);
            }
        }

        public void OnRemove()
        {
            _view.DisposeBy();
        }

        private void OpenRegularChestsScreen()
        {
            _screenManager.ShowScreen(GameUI.ScreensManager.Screens.BattleChestsScreen, null);
        }

        /// <summary>
        /// A null summary hides the panel; otherwise the view only stores it.
        /// </summary>
        private void OnChestStatusReceived(BattleMechs.Client.Message.Chest.BattleChestInfoLite chestStatusMessage)
        {
            if (chestStatusMessage == null)
            {
                _view.TrySetActive(false);
                return;
            }

            _view.SetData(chestStatusMessage);
        }
    }
}
