/*
 * Uses the sub-panel's count label for the player level and a progress bar for experience within
 * the current level. Both are refreshed when player parameters change, on construction and on
 * resume.
 */
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI 
{
    public class ExperienceSubPanel : BaseSubPanel
    {
        [SerializeField]
        private SliderFloatValueRange ProgressBar;

        [SerializeField]
        private Text DebugExpValue;

        public override void Construct()
        {
            // Runs before base.Construct, so the label and bar are set before any subscription.
            OnPlayerParamsChangedEvent();
            base.Construct();
            // Needed again because base.Construct overwrites the count label with a wallet count.
            SetLevel();
        }

        protected override void Subscribe()
        {
            Player.playerParamsChangedEvent += OnPlayerParamsChangedEvent;
            base.Subscribe();
        }

        protected override void Unsubscribe()
        {
            Player.playerParamsChangedEvent -= OnPlayerParamsChangedEvent;
            base.Unsubscribe();
        }

        public override void Unsuspend()
        {
            base.Unsuspend();
            // base.Unsuspend also writes a wallet count to the label, so the level is set again
            // after it.
            SetLevel();
        }

        private void OnPlayerParamsChangedEvent()
        {
            SetLevel();
        }

        private void SetLevel()
        {
            Count.text = Player.level.ToString();
            // The fraction of the current level gained: if the previous level needed 1000 and the
            // next needs 1500, then 1250 experience gives 0.5; casting the numerator gives float
            // division.
            ProgressBar.value = (float)(Player.experience - Player.experienceForPrevLevel)/(Player.experienceForNextLevel - Player.experienceForPrevLevel);
        }
    }
}
