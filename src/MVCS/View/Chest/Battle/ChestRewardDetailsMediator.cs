/*
 * Handles the video-ad request from a chest reward details popup. A click shows a rewarded ad. On
 * completion the mediator asks the battle-chest service to upgrade that chest's reward while a
 * loading splash covers the UI. Success or failure of the request, or a failed ad, hides the
 * splash and reports the outcome back to the popup; failures also open an error popup.
 */
using Game.Core;
using Game.Localization;
using MVCS.Services.Chests;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine.Advertisements;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.View.Chest.Battle
{
    public class ChestRewardDetailsMediator : IMediator
    {
        [Inject] private ChestRewardDetailsPopup _view;
        [Inject] private IBattleChestService _chestService;

        /// <summary>
        /// Handle for the ad being shown. It is released in both ad callbacks and again in
        /// OnRemove, so an ad still running when the popup goes away is let go.
        /// </summary>
        private Game.Core.Holder _holder;
        private const VideoAdInGame VideoPlacement = VideoAdInGame.BattleChestIncreaseReward;
        private const string UpgradeByAdErrorTag = "Loading error";

        public void OnRegister()
        {
            _view.OnVideoAdClick.MapListener(VideoAdClickHandler).DisposeWith(_view);
        }

        public void OnRemove()
        {
            Holder.SafeRelease(ref _holder);
            _view.DisposeBy();
        }

        /// <summary>
        /// chestType is the "league_division" string the popup dispatches with its click.
        /// </summary>
        private void VideoAdClickHandler(string chestType)
        {
            _holder = PlayerContext.AdsService.ShowAd(VideoAdInGame.BattleChestIncreaseReward,
                () =>
                {
                    Holder.SafeRelease(ref _holder);
                    // The splash is shown before the request; both OnUpgradeRewardSuccess and
                    // OnUpgradeRewardFail hide it, so every path that shows it also hides it.
                    MenuContext.CoreGameUI.ShowLoadingSplash(true);
                    _chestService.UpgradeRewardByAd(chestType, VideoAdInGame.BattleChestIncreaseReward)
                        .Then(result => { OnUpgradeRewardSuccess(); })
                        .Catch(OnUpgradeRewardFail);
                },
                res =>
                {
                    Holder.SafeRelease(ref _holder);
                    // An ad that does not complete goes through the same failure path as a failed
                    // request, with a null exception.
                    OnUpgradeRewardFail(null);
                });
        }

        private void OnUpgradeRewardSuccess()
        {
            MenuContext.CoreGameUI.HideLoadingSplash();
            _view.OnUpgradeRewardResult(true);
        }

        private void OnUpgradeRewardFail(System.Exception exception)
        {
            MenuContext.CoreGameUI.HideLoadingSplash();
            // The error text is looked up by the "Loading error" tag, whatever caused the failure.
            GameUI.UniversalPopup.CreateSimple(Localization.GetText(UpgradeByAdErrorTag, true), null);
            _view.OnUpgradeRewardResult(false);
        }
    }
}
