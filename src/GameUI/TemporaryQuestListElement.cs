/*
 * Base for timed quest rows. FillProgress writes the current\target label and the slider.
 * Countdown shows the timer panel and updates the remaining seconds once per second against server
 * time until the end, then shows the failed text. Subclasses start Countdown themselves.
 * SetLoadingState hides the timer panel, which is why Countdown turns loading off before showing
 * it.
 */
namespace GameUI
{
    using System.Collections;
    using BattleMechs.Client;
    using BattleMechs.Client.Message;
    using Game.Core;
    using Game.Localization;
    using Solvovel.App.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    public class TemporaryQuestListElement : BaseQuestListElement
    {
        [SerializeField]
        private Text _progressLbl;

        [SerializeField]
        private Slider _progress;

        [SerializeField]
        private GameObject _timerPanel;

        [SerializeField]
        private Text _timerText;

        private const string QuestFailedTag = "quests/failed";

        protected override void SetLoadingState(bool value)
        {
            base.SetLoadingState(value);
            _timerPanel.SetActive(false);
        }
        
        protected void FillProgress(QuestInfo info)
        {
            // The escaped backslash makes the label read, for example, 3\10.
            _progressLbl.text = $"{info.current}\\{info.target}";
            _progress.maxValue = info.target;
            _progress.value = info.current;
        }

        protected IEnumerator Countdown(QuestInfo info)
        {
            SetLoadingState(false);
            _timerPanel.SetActive(true);

            var endTime = info.firstReadTime + info.duration;
            // Remaining time is end minus server time divided by 1000. For example, an end of
            // 90000 with server time 30000 gives 60.
            var currentTime = (endTime - ServerTimeUtils.currentServerTime) / 1000;

            var waitingTime = new WaitForSeconds(1);
            while (currentTime > 0)
            {
                _timerText.text = UIUtils.GetStringForSeconds(currentTime);
                yield return waitingTime;
                // Recomputed from server time each tick instead of decremented, so late frames do
                // not make the timer drift.
                currentTime = (endTime - ServerTimeUtils.currentServerTime) / 1000;
            }

            // Also shown at once when the end time has already passed.
            _timerText.text = Localization.GetText(QuestFailedTag, false);
        }
    }

}
