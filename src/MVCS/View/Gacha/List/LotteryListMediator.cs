/*
 * Mediates the lottery list screen for the injected LuckyHappening. OnRegister wires the view
 * signals and sorts the happening's gacha containers, new ones first and then by Order, before
 * handing them to the view. It also applies the link settings, subscribes to festival-update mail
 * and reselects the last container when one was injected. Selections from the view are kept in
 * _selected, and the Set button turns that selection into a ShowLotteryGachaSignal. A festival
 * update for this happening that leaves it inactive sends the screen back. OnRemove undoes the
 * subscription, disposes the view and clears the last-viewed lottery.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message.Gacha;
using BattleMechs.Client.Message.Gacha.Reward;
using BattleMechs.Client.Message.Market;
using Game.Core;
using Game.Localization;
using Game.Mail;
using GameUI;
using GameUI.Hangar;
using Solvovel.App.MVCS.Mediation;
using UnityEngine;
using strange.extensions.signal.impl;
using System.Linq;

using MVCS.Controller;
using MVCS.Model;
using MVCS.Services;
using MVCS.Services.Happenings.Containers;
using BattleMechs.Client.Message.Events;
using MVCS.Services.Happenings;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.View.Gacha.List
{
    public class LotteryListMediator : IMediator, IMailSubscriber<FestivalUpdatedMailMessage>
    {
        [Inject]
        LotteryListView _view;

        [Inject]
        private IScreenManager _screenManager;

        [Inject]
        private LuckyHappening _happening;
      
        [Inject]
        private ShowLotteryGachaSignal _showGachaSignal;

        [Inject]
        private UpdateLastViewedLotterySignal _updateLastViewedLottery;

        /// <summary>
        /// Optional injection. A null or empty id leaves the view's own initial selection in place.
        /// </summary>
        [Inject(Id = LuckyHappeningKeys.SelectedGachaContainer, Optional = true)]
        private string _lastSelectedContainer;
        
        /// <summary>
        /// Written only by SetSelectedHandler. SetButtonClickHandler reads its Id, so a selection
        /// must have arrived before the Set button is pressed.
        /// </summary>
        private GachaContainerSettings _selected;

        public void OnRegister()
        {
            // Listeners are mapped before SetData, so any selection the view makes while loading
            // data reaches SetSelectedHandler.
            _view.OnBackButtonClick.MapListener(BackButtonClickHandler).DisposeWith(_view);
            _view.OnReadMoreButtonClick.MapListener(ReadMoreButtonClickHandler).DisposeWith(_view);
            _view.OnSetButtonClick.MapListener(SetButtonClickHandler).DisposeWith(_view);
            _view.OnSetSelected.MapListener(SetSelectedHandler).DisposeWith(_view);

            var data = _happening.GachaContainers;
            // Sorts the happening's own list in place, so the new order is kept on that list, not
            // on a copy.
            data.Sort(Compare);
            _view.SetData(data);

            _view.SetLink(_happening.Settings.LinkSettings);
            MailMessenger.Subscribe(this);
            
            if (!string.IsNullOrEmpty(_lastSelectedContainer)) {
                _view.SelectContainer(_lastSelectedContainer);
            }
        }


        public void OnRemove() {
            MailMessenger.Unsubscribe<FestivalUpdatedMailMessage>(this);
            _view.DisposeBy();
            
            // An empty id is dispatched to clear the last-viewed lottery once this screen goes
            // away.
            _updateLastViewedLottery.Dispatch(string.Empty);
        }

        private void BackButtonClickHandler()
        {
            _screenManager.ShowPreviousScreen(true);
        }

        private void ReadMoreButtonClickHandler()
        {
            // Without link settings the read-more button does nothing.
            if (_happening.Settings.LinkSettings == null) {
                return;
            }

            AnalyticsUtils.TrackFestivalSocialClick(
                "lottery",
                _happening.Settings.LinkSettings.analyticsKey,
                _happening.Settings.LinkSettings.styleKey);

            // The click is tracked first, then the link opens outside the app.
            Application.OpenURL(_happening.Settings.LinkSettings.link);
        }

        private void SetButtonClickHandler()
        {
            // Combines the happening id and the selected container id into one qualified id for
            // the gacha screen.
            _showGachaSignal.Dispatch(new LotteryContainerQualifiedId(_happening.Settings.Id, _selected.Id));
        }

        private void SetSelectedHandler(GachaContainerSettings settings)
        {
            _selected = settings;
            _view.SetupSetView(settings);
        }
        
        public void MailReceived(FestivalUpdatedMailMessage mailMessage)
        {
            // Mail for other happenings is ignored. If this happening is still active, the screen
            // stays open; otherwise it returns to the previous screen.
            if (mailMessage.HappeningId != _happening.Settings.Id)
            {
                return;
            }
            if (_happening.IsActive())
            {
                return;
            }
            BackButtonClickHandler();
        }

        /// <summary>
        /// Sort key: new containers first, then ascending Order. For example, x new with Order 5
        /// against y not new with Order 1 gives 0 vs 1, so x comes first. Two new containers with
        /// Orders 3 and 2 fall to the Order compare, and the one with Order 2 comes first.
        /// </summary>
        private int Compare(GachaContainerSettings x, GachaContainerSettings y)
        {
            int result;
            result = (x.IsNew ? 0 : 1).CompareTo(y.IsNew ? 0 : 1);
            if (result == 0)
            {
                result = x.Order.CompareTo(y.Order);
            }

            return result;
        }
    }
}
