/*
 * Shows a pre-match countdown panel that counts whole seconds to Match.instance.matchStartTime. It
 * requests countdown sounds through mail messages during the final three seconds. Counting starts
 * on Awake and again whenever the start time changes; when the match starts, the panel is hidden
 * and the subscriptions are dropped. Match.instance must already exist when this component wakes.
 */
using System.Collections;
using Game.Mail;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Match
{
    public class MatchStartTimeoutProvider : MonoBehaviour
    {
        [SerializeField]
        private GameObject _timerPanel;
        [SerializeField]
        private Text _timeToMatchStartLabel;

        private INetworkMatch _match;
        /// <summary>
        /// Last second a sound was requested for, so each of the final seconds sounds only once.
        /// </summary>
        private int _lastSoundedTime;

        private const int FinalCountdown = 3;

        private void Awake()
        {
            StartTimer();
            SubscribeAll();
        }

        private void OnDestroy()
        {
            UnsubscribeAll();
        }

        private float TimeToMatchStart
        {
            get { return Match.instance.matchStartTime - Time.realtimeSinceStartup; }
        }

        private void SubscribeAll()
        {
            Match.instance.MatchStartTimeChangedEvent += this.OnMatchStartTimeChanged;
            Match.instance.MatchStartedEvent += this.OnMatchStarted;
        }

        private void UnsubscribeAll()
        {
            if (Match.instance == null)
            {
                return;
            }

            Match.instance.MatchStartTimeChangedEvent -= this.OnMatchStartTimeChanged;
            Match.instance.MatchStartedEvent -= this.OnMatchStarted;
        }

        private void OnMatchStartTimeChanged(float matchStartTime)
        {
            StartTimer();
        }

        private void StartTimer()
        {
            // Nothing is shown when the start time has already passed.
            if (TimeToMatchStart > 0)
            {
                StartCoroutine(CountdownTimerCoroutine());
                _timerPanel.SetActive(true);
            }
        }

        private IEnumerator CountdownTimerCoroutine()
        {
            float time = TimeToMatchStart;
            while (time > 0f)
            {
                // Rounds up, so 2.4 s left shows 3 and requests the regular countdown sound, while
                // 0.4 s shows 1 and requests CountdownStart.
                int timeInt = Mathf.CeilToInt(TimeToMatchStart);

                bool needToPlaySound = timeInt <= FinalCountdown && _lastSoundedTime != timeInt;
                if (needToPlaySound)
                {
                    _lastSoundedTime = timeInt;
                    PlaySound(timeInt <= 1);
                }

                _timeToMatchStartLabel.text = timeInt.ToString();
                // Waits a full second between updates and then re-reads the time, so a moved start
                // time shows on the next tick.
                yield return new WaitForSeconds(1f);

                time = TimeToMatchStart;
            }

            _timerPanel.SetActive(false);
        }

        private void OnMatchStarted()
        {
            // Stops every countdown coroutine, including any started by repeated start-time
            // changes.
            StopAllCoroutines();
            _timerPanel.SetActive(false);
            UnsubscribeAll();
        }

        private void PlaySound(bool isLast)
        {
            var sound = isLast ? BattleSoundType.CountdownStart : BattleSoundType.Countdown;

            MailMessenger.AddMessageToInbox(new PlaySoundMailMessage(sound));
        }
    }
}
