/*
 * Schedules one coroutine that fires OnEventBegin at the start of a server-time range, or
 * OnEventEnd at its end, whichever comes next. Range values are server milliseconds; GetTimeLeft
 * turns them into seconds from the current server time. ResetCoroutines schedules only one stage
 * per call, so after the begin signal fires the owner must call it again to receive the end
 * signal.
 */
using Game.Core;
using Solvovel.App.Utils;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;

namespace MVCS.Services.Happenings.Containers
{
	public class EventTimer
	{
		public readonly Signal OnEventBegin = new Signal();
		public readonly Signal OnEventEnd = new Signal();

		private Range<long> _dateRange;
		private Coroutine _timerToBegin;
		private Coroutine _timerToEnd;

		public void SetDateRange(Range<long> range)
		{
			_dateRange = range;
		}

		public void SetDateRange(BattleMechs.Client.Message.DateRangeWithId dateRangeWithId)
		{
			_dateRange = new Range<long>(dateRangeWithId.fromTime, dateRangeWithId.toTime);
		}

		private bool IsExpired
		{
			get { return TimeLeftToEnd() <= 0; }
		}

		private bool IsEarly
		{
			get { return TimeLeftToBegin() > 0; }
		}

		public void ResetCoroutines()
		{
			StopCoroutines();

			// Once the range has passed, nothing is scheduled and both handles stay null.
			if (IsExpired) return;

			if (IsEarly)
			{
				_timerToBegin = ApplicationContext.CoroutineRunner.ExecuteAfterSeconds(OnEventBegin.Dispatch, TimeLeftToBegin());
			}
			else
			{
				_timerToEnd = ApplicationContext.CoroutineRunner.ExecuteAfterSeconds(OnEventEnd.Dispatch, TimeLeftToEnd());
			}
		}

		public void StopCoroutines()
		{
			_timerToBegin.May(ApplicationContext.CoroutineRunner.Stop);
			_timerToEnd.May(ApplicationContext.CoroutineRunner.Stop);
			_timerToBegin = null;
			_timerToEnd = null;
		}

		public float TimeLeftToEnd()
		{
			return GetTimeLeft(_dateRange.ToValue);
		}

		public float TimeLeftToBegin()
		{
			return GetTimeLeft(_dateRange.FromValue);
		}

		private float GetTimeLeft(long destTime)
		{
			var timeLeft = destTime - ServerTimeUtils.currentServerTime;

			// Example: a destination 5000 ms ahead gives 5.0 seconds; a destination in the past
			// gives 0.
			return timeLeft > 0 ? timeLeft / 1000f : 0f;
		}
	}
}
