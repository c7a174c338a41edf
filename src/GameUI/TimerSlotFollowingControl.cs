/*
 * Slot-following control that counts remainTime down to zero once a second and shows it in a text
 * field; the tick coroutine starts after the base Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class TimerSlotFollowingControl : MechSlotFollowingControl
    {
        public Text timerText;

        public float remainTime;

        protected override void Start()
        {
            base.Start();

            StartCoroutine(TimerTickCoroutine());
        }

        private IEnumerator TimerTickCoroutine()
        {
            YieldInstruction period = new WaitForSeconds(1f);
            // Measuring real elapsed time between ticks, instead of assuming one second, keeps the
            // count right when a wait overruns or game time is scaled.
            float prevTime = Time.realtimeSinceStartup;
            while (true)
            {
                float dt = Time.realtimeSinceStartup - prevTime;
                prevTime = Time.realtimeSinceStartup;

                if (remainTime > 0f)
                {
                    remainTime -= dt;
                    // Clamped so the text ends at zero and the outer check then stops further
                    // updates.
                    if (remainTime < 0f)
                    {
                        remainTime = 0f;
                    }
                    if (timerText != null)
                    {
                        timerText.text = UIUtils.GetStringForSeconds(remainTime);
                    }
                }

                yield return period;
            }
        }
    }
}
