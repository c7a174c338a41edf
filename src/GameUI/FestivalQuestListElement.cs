/*
 * Temporary quest row that fills its progress and, while current is below target, runs the base
 * countdown on the shared coroutine runner, disposed together with this element.
 */
namespace GameUI
{
    using BattleMechs.Client.Message;
    using Game.Core;
    using Solvovel.App.Utils;
    using Solvovel.App.Utils.DisposableManagement;

    public class FestivalQuestListElement : TemporaryQuestListElement
    {
        public override void FillQuestElementFields(QuestInfo info)
        {
            base.FillQuestElementFields(info);
            FillProgress(info);

            var isQuestInProgress = info.current < info.target;
            if(isQuestInProgress)
                ApplicationContext.CoroutineRunner.Start(Countdown(info)).AsDisposable().DisposeWith(this);
        }
    }

}
