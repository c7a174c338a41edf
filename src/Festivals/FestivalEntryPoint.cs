/*
 * Shows or hides a menu entry point for a festival happening, found by its serialized id.
 * UpdateState runs on every enable and can be called from outside. It keeps the object active only
 * while that happening is active, picks the highlighted or normal look, toggles the badge from
 * settings and restarts the countdown. The countdown coroutine refreshes the time text once per
 * second until the happening ends, then hides the timer.
 */
using System.Collections;
using MVCS.Services.Happenings;
using MVCS.Services.Happenings.Containers;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace Festivals {
    public class FestivalEntryPoint : MonoBehaviour {

        #region MEMBERS
		
      [SerializeField] private GameObject _badge;
        [SerializeField] private GameObject _timer;
        [SerializeField] private Text _timerText;
        [SerializeField] private string _entryPointId;
        [SerializeField] private GameObject _highlited;
        [SerializeField] private GameObject _normal;

        private IHappening _happening;
        private Coroutine _timerCoroutine;

        #endregion

        #region PUBLIC PROPERTIES
		
        public string EntryPointId { get { return _entryPointId; } }

        #endregion

        #region PUBLIC METHODS
		
        public void UpdateState() {
            // The lookup may return nothing; IsApplyableForHappening treats that as not
            // applicable.
            _happening = Game.Core.MenuContext.Happenings.GetByEntryPoint(EntryPointId);
            var isApllyable = IsApplyableForHappening();
            // Turning the object on here runs OnEnable, which calls UpdateState again; turning it
            // off runs OnDisable, which stops the timer.
            gameObject.SetActive(isApllyable);
            if (isApllyable) {
                _highlited.TrySetActive(_happening.Settings.HighlightEntryPoint);
                _normal.TrySetActive(!_happening.Settings.HighlightEntryPoint);
            }

            isApllyable.May(StartUpdating);
        }

        #endregion

        #region INNER METHODS

        private void StartUpdating() {
            UpdateBadge();
            ResetTimer();
        }

        private bool IsApplyableForHappening() {
            return _happening.May(x => x.IsActive());
        }

        #endregion

		#region GAMEOBJECT

		private void OnEnable() {
            UpdateState();
        }

        private void OnDisable() {
            ClearTimerCouroutine();
        }

        #endregion

		#region K_HAPPENING_UI

		private void UpdateBadge() {
            var settingsHasBadge = _happening.Settings.HasBadge;
            _badge.SetActive(settingsHasBadge);
        }

        private void UpdateTimer() {
            var timeLeft = _happening.TimeLeftToEnd();
            // A negative time left, for example -3, shows an empty label instead of a countdown.
            var timerString = timeLeft >= 0f ? UIUtils.GetPromoStringForSeconds(timeLeft) : string.Empty;
            _timerText.text = timerString;
        }

        private void ResetTimer() {
            // Stops any running countdown so a repeated UpdateState never leaves two coroutines.
            ClearTimerCouroutine();
            _timer.SetActive(_happening.Settings.ShowTimer);
            _happening.Settings.ShowTimer.May(LaunchTimerUpdating);
        }

        private void LaunchTimerUpdating()
        {
            // StartCoroutine cannot run on an inactive object, and an existing coroutine is
            // already updating the text.
            if (_timerCoroutine == null && isActiveAndEnabled)
            {
                _timerCoroutine = StartCoroutine(TimerUpdating());
            }
        }

        private void ClearTimerCouroutine()
        {
            _timerCoroutine.May(StopCoroutine);
            _timerCoroutine = null;
        }

        private IEnumerator TimerUpdating(float period = 1f)
        {
            // One WaitForSeconds instance is reused for every tick.
            var waitForSeconds = new WaitForSeconds(period);
            // The do-while refreshes the label at least once, even when the happening has already
            // ended before the first tick.
            do
            {
                UpdateTimer();
                yield return waitForSeconds;
            } while (_happening.IsActive());

            OnTimeEnd();
        }

        private void OnTimeEnd()
        {
            ClearTimerCouroutine();
            _timer.SetActive(false);
        }

        #endregion
    }
}
