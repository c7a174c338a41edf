/*
 * Loads the player's quest list into QuestsViewModel and pushes the result into QuestsScreenView,
 * reacting both to view signals and to quest mail messages. Each refresh goes through Fetch, which
 * asks MenuContext.QuestsManager for the list, rebuilds the model and then calls FullUpdate or
 * LightUpdate. FullUpdate redraws the quest list and reschedules the clan refresh timer before
 * running LightUpdate, which only refreshes status, badges and viewed marks. Request failures and
 * quest error messages are turned into popups. OnRemove stops the pending clan timer and disposes
 * the view.
 */
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client;
using BattleMechs.Client.GraphQL;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Skill;
using Game.Core;
using Game.Localization;
using Game.Mail;
using GameUI;
using Solvovel.App;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;
using RSG;
using RestClient;
using MVCS.View.Quests.Clan;
using MVCS.Services;

namespace MVCS.View.Quests
{
    public class QuestsScreenMediator : IMediator,
        IMailSubscriber<QuestChangedLightMailMessage>,
        IMailSubscriber<QuestFinishedMailMessage>,
        IMailSubscriber<QuestErrorReceivedMailMessage>
    {
        [Inject] private QuestsScreenView _view;
        [Inject] private QuestsViewModel _model;

        /// <summary>
        /// Handle of the pending clan refresh coroutine, kept so a new schedule or OnRemove can
        /// stop the previous one.
        /// </summary>
        private Coroutine _clanUpdateRoutine;

        public void OnRegister()
        {
            // These subscriptions and signal mappings are bound to the view with DisposeWith, so
            // they end when OnRemove disposes the view.
            MailMessenger.SubscribeAsDisposable<QuestChangedLightMailMessage>(this).DisposeWith(_view);
            MailMessenger.SubscribeAsDisposable<QuestFinishedMailMessage>(this).DisposeWith(_view);
            MailMessenger.SubscribeAsDisposable<QuestErrorReceivedMailMessage>(this).DisposeWith(_view);

            // Not bound with DisposeWith, because ScreenShownHandler removes and re-adds this
            // listener itself.
            _view.OnShown.AddListener(ScreenShownHandler);
            _view.OnBack.MapListener(() => UIScreen.Show(ScreensManager.Screens.Garage)).DisposeWith(_view);
            _view.OnSkipInfo.MapListener(SkipInfoHandler).DisposeWith(_view);
            _view.OnTabChanged.MapListener(TabChangedHandler).DisposeWith(_view);
            _view.OnClanDetails.MapListener(ShowClanQuestsDetailsHandler).DisposeWith(_view);
            _view.OnFindClan.MapListener(() => UIScreen.Show(ScreensManager.Screens.Clan)).DisposeWith(_view);
        }

        private void TabChangedHandler(string tabId)
        {
            // Selection must come first: FullUpdate reads the selected tab's quests and
            // QuestStatus, which Select fills in.
            _model.Select(tabId);
            FullUpdate();
        }

        private void ScreenShownHandler()
        {
            // The listener is removed on the first show, so the initial fetch and the jump to the
            // first tab happen once unless no tabs arrive; later data arrives through mail messages.
            _view.OnShown.RemoveListener(ScreenShownHandler);
            MenuContext.CoreGameUI.ShowLoadingSplash(true);
            Fetch()
                .Then(() => {
                    // TabInfo is empty only when no model Update has run, because Update always
                    // adds the BONUS and DAILY tabs.
                    if (!_model.TabInfo.Any())
                    {
                        _view.OnShown.AddListener(ScreenShownHandler);
                        return;
                    }
                    _model.Select(_model.TabInfo[0].TabId);
                    FullUpdate();
                });
        }

        private void MarkAsViewed()
        {
            MenuContext.QuestsManager.MarkAsViewed(_model.GetSelectedTabQuests(), _model.Cache);
        }

        private void SkipInfoHandler()
        {
            var title = Localization.GetText("QuestSkipNotificationTitle", true);
            var desc = Localization.GetFormattedText("QuestSkipNotificationDesc", false, MenuContext.QuestsManager.SkipsPerDay);

            UniversalPopup.CreateSimple(title, desc);
        }

        public void MailReceived(QuestChangedLightMailMessage message)
        {
            // A light change only refreshes status, badges and viewed marks; a finished quest also
            // redraws the list.
            Fetch().Then(LightUpdate);
        }

        public void MailReceived(QuestFinishedMailMessage message)
        {
            Fetch().Then(FullUpdate);
        }

        private IPromise Fetch()
        {
            // Loading splash is hidden in Finally on every path, though only ScreenShownHandler
            // shows it. The `as` cast yields null for exceptions that are not ResourceException.
            return MenuContext.QuestsManager.List()
                .Then(data => { _model.Update(data); })
                .Catch(error => { (error as ResourceException).May(FailToUpdate); })
                .CancelWith(_view)
                .Finally(() => MenuContext.CoreGameUI.HideLoadingSplash());
        }

        private void FullUpdate()
        {
            ResetClanQuestsUpdateTimer();
            var status = _model.QuestStatus;
            var isViewClanRewards = false;
            // Clan rewards are shown on the CLAN tab when the clan league is enabled, or when it
            // is disabled and the player has no clan; a clan member with the league disabled gets
            // null rewards.
            if (status.SelectedTab == "CLAN")
            {
                isViewClanRewards = status.IsClanLeagueEnabled;
                isViewClanRewards |= !status.IsClanLeagueEnabled && !status.IsClanMember;
            }
            
            var updateRewards = isViewClanRewards ? _model.ClanLeagueUpdateRewards : null;
            
            _view.UpdateQuests(_model.GetSelectedTabQuests(), updateRewards, status);
            
            LightUpdate();
        }

        private void LightUpdate()
        {
            // Only quests whose adAvailable is explicitly false count; a null value is ignored.
            var hasNoAdsQuests = _model.GetSelectedTabQuests().Any(x => x.adAvailable.HasValue && !x.adAvailable.Value);
            _view.UpdateQuestStatus(_model.QuestStatus, hasNoAdsQuests);
            _view.UpdateBadges(_model.TabInfo);
            MarkAsViewed();
        }

        public void MailReceived(QuestErrorReceivedMailMessage message)
        {
            ErrorReceived(message.FailInfo);
        }

        private void FailToUpdate(ResourceException exception)
        {
            Debug.Log(string.Format("Error: {0}, {1}, {2}", exception.Status, exception.Code, exception.ErrorMessage));

            var failInfo = RestClientUtils.GetFailInfo(exception.Status, exception.Code, exception.ErrorMessage);
            ErrorReceived(failInfo);
        }

        private void ErrorReceived(PlayerRequestFailInfo failedInfo)
        {
            // Only maintenance gets its own message; every other reason gets the generic
            // no-connection popup.
            switch (failedInfo.reason)
            {
                case PlayerRequestFailReason.Maintenance:
                    ErrorPopup.Create(string.Empty, Localization.GetText("QuestsOnMaintenance"), null);
                    break;
                default:
                    ErrorPopup.CreateNoConnection(null);
                    break;
            }
        }

        private void ShowClanQuestsDetailsHandler()
        {
            ClanQuestsStatusPopup.Create(_model.GetClanStatusInfo());
        }

        private void ResetClanQuestsUpdateTimer()
        {
            var runner = ApplicationContext.CoroutineRunner;
            _clanUpdateRoutine.May(runner.Stop);

            // Time left until the next clan quest refresh, e.g. next update 1000 and server time
            // 940 give 60; zero or less schedules nothing.
            var time = _model.QuestStatus.ClanNextUpdateDate - ServerTimeUtils.currentServerTime;
            if (time <= 0)
                return;
            
            // FullUpdate calls this method again, so each timed refresh schedules the next one.
            var routine = TimerUtils.WaitFor(time, FullUpdate);
            _clanUpdateRoutine = runner.Start(routine);
        }

        public void OnRemove()
        {
            _clanUpdateRoutine.May(x => ApplicationContext.CoroutineRunner.Stop(x));
            _view.DisposeBy();
        }
    }
}
