/*
 * Shows a text hint that stays fully opaque for _showTime seconds, fades out linearly over
 * _fadeOutTime seconds and then deactivates its own GameObject. The fade coroutine runs on the
 * application-wide coroutine runner rather than on this component, and OnEnable/OnDisable start
 * and stop it. Activating a hidden hint therefore starts the timer through OnEnable, while
 * ShowText on an already visible hint restarts it explicitly. Transparency goes through the
 * required CanvasGroup so the whole hint fades together.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Core;

namespace Game.Inbox.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class Hint : MonoBehaviour
    {
        private const float DefaultShowTime = 3f;
        private const float DefaultFadeOntTime = 1f;

        [SerializeField] private Text _text;

        [SerializeField] private float _showTime = DefaultShowTime;
        [SerializeField] private float _fadeOutTime = DefaultFadeOntTime;

        private Coroutine _transparencyControlCoroutine;

        public bool Visible => gameObject.activeSelf;

        public void ShowText(string text)
        {
            _text.text = text;

            // A visible hint is already enabled, so the timer must be restarted by hand to give
            // the new text a full display time.
            if (Visible)
            {
                FinishTransparencyControlCoroutine();
                LaunchTransparencyControlCoroutine();
            }
            else
                Show();
        }

        #region Unity API

        private void OnEnable()
        {
            LaunchTransparencyControlCoroutine();
        }

        private void OnDisable()
        {
            FinishTransparencyControlCoroutine();
        }

        #endregion

        #region Suport

        protected GameUI.CoroutineRunner CoroutineRunner => ApplicationContext.CoroutineRunner;

        #endregion

        private void Show()
        {
            gameObject.SetActive(true);
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }

        private void LaunchTransparencyControlCoroutine()
        {
            // Keeps at most one fade coroutine running for this hint.
            if (_transparencyControlCoroutine != null)
                return;

            _transparencyControlCoroutine = CoroutineRunner.Start(TransparencyControlCoroutine(_showTime, _fadeOutTime));
        }

        private void FinishTransparencyControlCoroutine()
        {
            if (_transparencyControlCoroutine == null)
                return;

            // The reference is cleared after stopping, so a later launch can start a fresh timer.
            CoroutineRunner.Stop(_transparencyControlCoroutine);
            _transparencyControlCoroutine = null;
        }

        private void SetTransparency(float a)
        {
            GetComponent<CanvasGroup>().alpha = a;
        }

        private void OnTime()
        {
            Hide();
        }

        /// <summary>
        /// With showTime 3 and fadeOutTime 1, elapsed 3.5 gives factor 1 - 0.5 / 1 = 0.5 and alpha
        /// 0.5; when fadeOutTime is 0 the loop ends at showTime before the division branch can run.
        /// </summary>
        private System.Collections.IEnumerator TransparencyControlCoroutine(float showTime, float fadeOutTime)
        {
            float elapsed = 0f;
            float time = showTime + fadeOutTime;

            var waitForEndOfFrame = new WaitForEndOfFrame();

            while (elapsed < time)
            {
                float factor = elapsed < showTime ? 1f : 1f - (elapsed - showTime) / fadeOutTime;
                SetTransparency(Mathf.Lerp(0f, 1f, factor));

                yield return waitForEndOfFrame;
                elapsed += Time.deltaTime;
            }

            // The field is cleared before hiding, so the OnDisable triggered by Hide finds no
            // coroutine and does not try to stop the one that is finishing.
            _transparencyControlCoroutine = null;
            OnTime();
        }
    }
}
