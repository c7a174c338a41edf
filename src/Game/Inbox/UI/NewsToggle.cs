/*
 * Toggle that fades a marker image in when turned on and out when turned off. Fades run as
 * coroutines on the application-wide runner rather than on this component, so OnDestroy stops any
 * running fade. Starting a fade stops the previous one, so only one runs at a time. Awake makes
 * the marker fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Game.Inbox.UI
{
    public class NewsToggle : Toggle
    {
        [SerializeField] private Image _marker;
        [SerializeField] private float _fadeInTime = 0.1f;
        [SerializeField] private float _fadeOutTime = 0.3f;

        private Coroutine _coroutine;

        private void Awake()
        {
            SetMarkerTransparency(0.0f);
        }

        private void OnDestroy()
        {
            StopMarkerTransparencyTransition();
        }

        private GameUI.CoroutineRunner CoroutineRunner
        {
            get { return Game.Core.ApplicationContext.CoroutineRunner; }
        }

        /// <summary>
        /// Sets only the alpha and keeps the marker's colour.
        /// </summary>
        private void SetMarkerTransparency(float a)
        {
            _marker.color = new Color(_marker.color.r, _marker.color.g, _marker.color.b, a);
        }

        private void SetMarkerTransparency(float a, float time)
        {
            StopMarkerTransparencyTransition();
            _coroutine = CoroutineRunner.Start(MarkerTransparencyChangingCoroutine(a, time));
        }

        private void StopMarkerTransparencyTransition()
        {
            if (_coroutine != null)
            {
                CoroutineRunner.Stop(_coroutine);
                _coroutine = null;
            }
        }

        protected override void OnStateChanged()
        {
            if (State)
            {
                SetMarkerTransparency(1.0f, _fadeInTime);
            }
            else
            {
                SetMarkerTransparency(0.0f, _fadeOutTime);
            }

            // The fade starts before base.OnStateChanged notifies listeners.
            base.OnStateChanged();
        }

        private IEnumerator MarkerTransparencyChangingCoroutine(float a, float time)
        {
            // A zero or negative duration sets the alpha at once.
            if (time <= 0.0f)
            {
                SetMarkerTransparency(a);
            }
            else
            {
                float elapsed = 0.0f;
                WaitForEndOfFrame eof = new WaitForEndOfFrame();

                // Each frame lerps from the current alpha rather than the start alpha, so the step
                // grows over time. From 0.4 toward 1 at elapsed/time 0.5, the alpha becomes 0.7.
                // Once elapsed reaches time, Lerp lands on the target and the loop ends.
                while (_marker.color.a != a)
                {
                    SetMarkerTransparency(Mathf.Lerp(_marker.color.a, a, elapsed / time));

                    yield return eof;
                    elapsed += Time.deltaTime;
                }
            }

            // Clears the handle when done so StopMarkerTransparencyTransition does not try to stop
            // a finished coroutine.
            _coroutine = null;
            yield break;
        }
    }
}
