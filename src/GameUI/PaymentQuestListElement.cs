/*
 * Temporary quest row whose timer starts from the first read time. An incomplete quest with
 * firstReadTime of 0 or less shows loading while the quests manager marks it as read. On success
 * the countdown starts with the info passed back. A quest already read starts its countdown at
 * once. A failed mark-as-read releases the holder and logs the error.
 */
namespace GameUI
{
    using BattleMechs.Client.Message;
    using Game.Core;
    using Game.Localization;
    using Solvovel.App.Utils;
    using Solvovel.App.Utils.DisposableManagement;
    using UnityEngine;
    using Game.Mail;
    using BattleMechs.Client;

    public class PaymentQuestListElement : TemporaryQuestListElement
    {
        private Holder _markAsReadHolder;
        private long _endTime;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Holder.SafeRelease(ref _markAsReadHolder);
        }

        public override void FillQuestElementFields(QuestInfo info)
        {
            base.FillQuestElementFields(info);
            FillProgress(info);

            var isQuestNotComplete = info.current < info.target;
            if (isQuestNotComplete)
            {
                var isNotRead = info.firstReadTime <= 0;
                if (isNotRead)
                {
                    SetLoadingState(true);
                    _markAsReadHolder = MenuContext.QuestsManager.MarkAsRead(info.id, OnMarkAsReadSuccess, OnMarkAsReadFail);
                }
                else
                {
                    ApplicationContext.CoroutineRunner.Start(Countdown(info)).AsDisposable().DisposeWith(this);
                }
            }
        }

        private void OnMarkAsReadSuccess(QuestInfo info)
        {
            Holder.SafeRelease(ref _markAsReadHolder);
            // Uses the callback's info rather than the earlier one, whose firstReadTime was 0 or
            // less and would give a wrong end time.
            ApplicationContext.CoroutineRunner.Start(Countdown(info)).AsDisposable().DisposeWith(this);
        }

        private void OnMarkAsReadFail(int status, ResponseError code, ErrorMessage message)
        {
            Holder.SafeRelease(ref _markAsReadHolder);
            Debug.Log(string.Format("Error: {0}, {1}, {2}", status, code, message));
        }
    }

}
