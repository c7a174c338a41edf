/*
 * Holds the latest festival settings and requests a fresh festival fetch when the festival starts
 * or ends. Apply stores the message and restarts the EventTimer on its date range; the begin and
 * end signals both dispatch RequireFetchFestivalInfos. Dispose stops the timer, removes the
 * listeners and clears Settings.
 */
using BattleMechs.Client.Message.Festival;
using Zenject;
using System;
using UnityEngine;

namespace MVCS.Services.Happenings.Containers
{
	public class FestivalInfo : IDisposable
	{
		[Inject] private RequireFetchFestivalInfos _requireFetchFestivalInfos;

		private readonly EventTimer _timer = new EventTimer();

		private Coroutine _timerToBegin;
		private Coroutine _timerToEnd;

		public FestivalInfoMessage Settings { get; private set; }

		public FestivalInfo()
		{
			_timer.OnEventBegin.AddListener(OnFestivalBegin);
			_timer.OnEventEnd.AddListener(OnFestivalEnd);
		}

		public void Apply(FestivalInfoMessage gachaParamsMessage)
		{
			Settings = gachaParamsMessage;
			_timer.SetDateRange(gachaParamsMessage.Id);
			_timer.ResetCoroutines();
		}

		void OnFestivalBegin()
		{
			_requireFetchFestivalInfos.Dispatch();
		}

		void OnFestivalEnd()
		{
			_requireFetchFestivalInfos.Dispatch();
		}

		public virtual void Dispose()
		{
			_timer.StopCoroutines();
			_timer.OnEventBegin.RemoveListener(OnFestivalBegin);
			_timer.OnEventEnd.RemoveListener(OnFestivalEnd);

			Settings = null;
		}
	}
}
