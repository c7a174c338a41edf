/*
 * Listener that keeps each attached ScheduledEvent's status current. It updates the status on
 * attach and then starts a coroutine on the application-wide runner. The coroutine waits until
 * just past the next bound (ShowAt while not started, HideAt while active), updates the status and
 * schedules again. CLOSED events are no longer scheduled. _trackedEvents maps each event to its
 * pending coroutine so that DetachObject and Finish can stop it. Launch must run before any attach
 * because it creates that dictionary. Status changes reach subclasses through the abstract
 * OnScheduledEventStatusUpdated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Inbox
{
    public abstract class ScheduledEventManager<T> : InboxListener<T> where T : ScheduledEvent
    {
        /// <summary>
        /// In seconds. It pushes the wake-up past the bound, because the status only flips once
        /// server time is strictly greater than HideAt. It is also the shortest wait allowed.
        /// </summary>
        private const float Epsilon = 0.1f; // 100 ms

        private Dictionary<T, Coroutine> _trackedEvents;

        protected override void Launch()
        {
            base.Launch();
            _trackedEvents = new Dictionary<T, Coroutine>();
        }

        protected override void Finish()
        {
            foreach (Coroutine coro in _trackedEvents.Values)
            {
                Game.Core.ApplicationContext.CoroutineRunner.Stop(coro);
            }
            _trackedEvents.Clear();
            base.Finish();
        }

        protected override void AttachObject(T scheduledEvent)
        {
            base.AttachObject(scheduledEvent);
            // The status is updated before subscribing, so the first status change on attach does
            // not reach the subclass handler.
            scheduledEvent.UpdateStatus(ServerTimeUtils.currentServerTime);
            scheduledEvent.OnStatusUpdated += OnScheduledEventStatusUpdated;

            ScheduleStatusUpdating(scheduledEvent);
        }

        protected override void DetachObject(T scheduledEvent)
        {
            scheduledEvent.OnStatusUpdated -= OnScheduledEventStatusUpdated;
            StopStatusTracking(scheduledEvent);
            base.DetachObject(scheduledEvent);
        }

        private void ScheduleStatusUpdating(T scheduledEvent)
        {
            ScheduledEventStatus status = scheduledEvent.Status;
            if (status != ScheduledEventStatus.CLOSED)
            {
                // Schedule updating at the right time point
                long timePoint = status == ScheduledEventStatus.NOT_STARTED ? scheduledEvent.ShowAt : scheduledEvent.HideAt;
                // Times are in milliseconds and become seconds here. A bound 5000 ms ahead gives a
                // 5.1 s wait; a bound already passed is clamped to 0.1 s.
                Coroutine coro = Game.Core.ApplicationContext.CoroutineRunner.Start(
                    StatusUpdateWaiting(
                        scheduledEvent,
                        Mathf.Max(((timePoint - ServerTimeUtils.currentServerTime) / 1000.0f) + Epsilon, Epsilon)));

                // Add throws on a duplicate key. This works because StatusUpdateWaiting removes
                // its own entry before scheduling again.
                _trackedEvents.Add(scheduledEvent, coro);
            }
        }

        private void StopStatusTracking(T scheduledEvent)
        {
            Coroutine coro;
            if (_trackedEvents.TryGetValue(scheduledEvent, out coro))
            {
                _trackedEvents.Remove(scheduledEvent);
                Game.Core.ApplicationContext.CoroutineRunner.Stop(coro);
            }
        }

        /// <summary>
        /// Bridges the base-typed event to the typed abstract handler; the cast holds because only
        /// T instances are subscribed.
        /// </summary>
        private void OnScheduledEventStatusUpdated(ScheduledEvent scheduledEvent)
        {
            OnScheduledEventStatusUpdated((T)scheduledEvent);
        }

        private IEnumerator StatusUpdateWaiting(T scheduledEvent, float time)
        {
            yield return new WaitForSeconds(time);

            // The entry is removed before UpdateStatus so that a handler which detaches the event
            // does not stop this finished coroutine.
            _trackedEvents.Remove(scheduledEvent);
            scheduledEvent.UpdateStatus(ServerTimeUtils.currentServerTime);

            ScheduleStatusUpdating(scheduledEvent);
        }

        protected abstract void OnScheduledEventStatusUpdated(T scheduledEvent);
    }
}
