/*
 * Drives the header above the quest list. SetData switches between a daily-limit panel and a clan
 * panel according to the selected tab id. The clan panel chooses between a no-clan block and the
 * clan block. For members it also shows either a normal or a limit-reached count view. Every
 * SetData restarts a once-per-second coroutine that counts down to the next clan update. The
 * previous coroutine is disposed first, and the current one is tied to the panel's own disposal.
 */
using System;
using System.Collections;
using Game.Core;
using Solvovel.App.Components;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace MVCS.View.Quests
{
    public class QuestsUpperInfoPanel : LinkNode, IItemRenderer<QuestStatusInfo>
    {
        private QuestCountStatus DailyLimitPanel
        {
            get { return RequireLinks<QuestCountStatus>("#daily-limit"); }
        }

        public ClanStatus ClanStatusPanel
        {
            get { return RequireLinks<ClanStatus>("#clan-panel"); }
        }

        public void SetData(QuestStatusInfo data)
        {
            // The daily panel is active only on the "DAILY" tab and only once at least one quest
            // has been received; the status is cast to QuestLimitInfo for it.
            DailyLimitPanel.ActivateState(data.SelectedTab == "DAILY" && data.ReceivedQuests > 0, (QuestLimitInfo)data);
            ClanStatusPanel.ActivateState(data.SelectedTab == "CLAN", data);
        }

        public class ClanStatus : LinkNode, IItemRenderer<QuestStatusInfo>, IDisposable
        {
            /// <summary>
            /// Compared with ServerTimeUtils.currentServerTime, and the difference is divided by
            /// 1000 to give seconds.
            /// </summary>
            private long _nextUpdateTime;
            private IDisposable _timerResource;

            private GameObject ClanAvailable
            {
                get { return GetGameObject("#clan-available"); }
            }

            private QuestCountStatus LimitNormal
            {
                get { return RequireLinks<QuestCountStatus>("#clan-available#quest-limit-normal"); }
            }

            private QuestCountStatus LimitReached
            {
                get { return RequireLinks<QuestCountStatus>("#clan-available#quest-limit-reached"); }
            }

            private TextLinks UpdateTimer
            {
                get { return RequireLinks<TextLinks>("#clan-available#quest-update-timer"); }
            }

            public ButtonLinks NoClan
            {
                get { return RequireLinks<ButtonLinks>("#no-clan"); }
            }

            private IEnumerator Countdown()
            {
                // Ticks once per second and stops as soon as no time is left; the last text
                // written stays on screen.
                while (UpdateTimerValue())
                    yield return new WaitForSeconds(1);
            }

            private bool UpdateTimerValue()
            {
                // Example: next update at 1,065,000 and server time at 1,000,000 gives 65 seconds.
                // The division truncates, so a remaining 999 gives 0 and stops the loop.
                long timeLasts = (_nextUpdateTime - ServerTimeUtils.currentServerTime)/1000;
                bool hasTimeLeft = timeLasts > 0;
                hasTimeLeft.May(() => UpdateTimer.Value.TrySetText(UIUtils.GetFullStringForSeconds(timeLasts)));
                return hasTimeLeft;
            }

            public void SetData(QuestStatusInfo data)
            {
                _nextUpdateTime = data.ClanNextUpdateDate;

                var isClanMember = data.IsClanMember;
                ClanAvailable.TrySetActive(isClanMember);
                NoClan.TrySetVisible(!isClanMember);
                UpdateTimer.TrySetVisible(isClanMember);

                isClanMember.May(() => UpdateLimits(data));

                // The previous countdown is disposed before a new one starts, so repeated SetData
                // calls never run two timers. The timer starts even for non-members, whose timer
                // view is hidden.
                _timerResource.May(x => x.Dispose());
                _timerResource = CoroutineUtils.AsDisposable(ApplicationContext.CoroutineRunner.Start(Countdown()))
                                               .DisposeWith(this);
            }

            private void UpdateLimits(QuestStatusInfo data)
            {
                // Here a count at or above the limit counts as reached: with a limit of 10, both
                // 10 and 11 received select the limit-reached view when the league is enabled.
                bool showWarning = data.QuestLimit <= data.ReceivedQuests && data.IsClanLeagueEnabled;
                LimitReached.ActivateState(showWarning, (QuestLimitInfo)data);
                LimitNormal.ActivateState(!showWarning, (QuestLimitInfo)data);
            }

            public void Dispose()
            {
                this.DisposeBy();
            }
        }
    }
}
