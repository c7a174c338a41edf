/*
 * Drives the regular-chest info panel. On register it wires the open and update signals and the
 * chest status changed signal. It subscribes to app pause mail and, if regular chests are enabled,
 * loads the cached status, otherwise it hides the panel. The status is reloaded on the view's
 * update request, on a chest status change and when the app resumes. A received summary is handed
 * to the view; a missing one or a failed request hides the panel. Separately, every late update
 * pushes the service's time to the next chest into the view's timer.
 */
using System;
using BattleMechs.Client.Message.Chest;
using Game.Common;
using Game.Core;
using Game.Localization;
using Game.Mail;
using MVCS.Controller;
using MVCS.Services.Chests;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using IScreenManager = MVCS.Services.IScreenManager;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.View.Chest
{
    public class ChestsInfoPanelMediator : IMediator, IMailSubscriber<AppPauseMessage>, ILateUpdatable
    {
        [Inject] private ChestsInfoPanelView _view;
        [Inject] private IChestService _chestService;
        [Inject] private IScreenManager _screenManager;
        [Inject] private ChestStatusChanged _chestStatusChanged;

        private IMailSubscriber<AppPauseMessage> _mailSubscriberImplementation;
        public void OnRegister()
        {
            _view.OnOpenRegularChests.MapListener(OpenRegularChestsScreen).DisposeWith(_view);
            _view.OnUpdateRegularChests.MapListener(RefreshChestStatus).DisposeWith(_view);
            _chestStatusChanged.MapListener(RefreshChestStatus).DisposeWith(_view);
            // The mail subscription is disposed with the view, like the signal listeners.
            MailMessenger.SubscribeAsDisposable<AppPauseMessage>(this).DisposeWith(_view);

            if (_chestService.RegularChestsEnabled)
            {
                RefreshChestStatus();
            }
            else
            {
                _view.TrySetActive(false);
            }
            
            // Added even when regular chests are disabled. OnRemove must take it out of the queue
            // again.
            UpdateQueue.AddToLateUpdateQueue(this);
        }

        public void DoLateUpdate()
        {
            // Runs every late-update tick, so the timer is refreshed each frame from
            // NextChestDelta rather than from the stored message.
            _view.SetDeltaTime(_chestService.NextChestDelta);
        }

        private void RefreshChestStatus()
        {
            // CancelWith ties the request to the view, so the view's disposal cancels it. Errors
            // land in OnChestStatusReceiveFailed.
            _chestService.CachedStatus()
                .Then(status => { OnChestStatusReceived(status); })
                .CancelWith(_view)
                .Catch(OnChestStatusReceiveFailed);
        }

        public void OnRemove()
        {
            UpdateQueue.RemoveFromLateUpdateQueue(this);
            _view.DisposeBy();
        }

        private void OpenRegularChestsScreen()
        {
            _screenManager.ShowScreen(GameUI.ScreensManager.Screens.RegularChestsScreen, null);
        }

        private void OnChestStatusReceived(RegularChestStatusMessage chestStatusMessage)
        {
            // A status without a chest summary hides the panel; the view is only given messages
            // that have one, which UpdateChestSubViews relies on.
            if (chestStatusMessage.RegularChestInfoLite == null)
            {
                _view.TrySetActive(false);
                return;
            }

            _view.SetData(chestStatusMessage);
        }

        private void OnChestStatusReceiveFailed(Exception exception)
        {
            _view.TrySetActive(false);
        }

        /// <summary>
        /// Only a resume (Pause false) triggers a reload; pausing does nothing.
        /// </summary>
        public void MailReceived(AppPauseMessage message)
        {
            if (!message.Pause)
            {
                RefreshChestStatus();
            }
        }

        /// <summary>
        /// Links required by ILateUpdatable; the mediator only declares them.
        /// </summary>
        public ILateUpdatable next { get; set; }
        public ILateUpdatable prev { get; set; }

        private readonly Game.Logs.SubLogger _logger =
            Game.Logs.LoggersRepository.Get(typeof(ChestsInfoPanelMediator));
    }
}
