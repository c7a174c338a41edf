/*
 * Base for a timed event built from a GarageBadgeMessage. Apply stores the message, derives
 * HappeningSettings and restarts an EventTimer over their date range. At the begin or end time,
 * the happening posts a FestivalUpdatedMailMessage and dispatches RequireFetchHappenings. IsActive
 * combines four checks: that settings were applied, that Invalidate has not been called since, the
 * player's level, and the current server time.
 */
using System;
using BattleMechs.Client.Message.Gacha;
using Game.Core;
using Game.Mail;
using MVCS.Services.Player;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.Services.Happenings.Containers
{
	public abstract class Happening : IHappening, IDisposable
	{
		[Inject] protected IPlayerService _playerService;

		[Inject] private RequireFetchHappenings _requireFetchHappenings;
		
		private readonly EventTimer _timer = new EventTimer();

		protected GarageBadgeMessage _gachaEventSettings;
		private bool _isInvalid;
		public HappeningSettings Settings { get; private set; }

		public Happening()
		{
			_timer.OnEventBegin.AddListener(OnHappeningBegin);
			_timer.OnEventEnd.AddListener(OnHappeningEnd);
		}

		public void Apply(GarageBadgeMessage gachaParamsMessage)
		{
			// A new Apply clears any earlier Invalidate.
			_isInvalid = false;
			_gachaEventSettings = gachaParamsMessage;
			Settings = new HappeningSettings(gachaParamsMessage);
			_timer.SetDateRange(Settings.DateRange);
			_timer.ResetCoroutines();
		}

		public bool IsActive()
		{
			var fetched = _gachaEventSettings != null;
			if (!fetched) return false;
			if (_isInvalid) return false;
			// Example: with MinLevel 10 and player level 9, the happening is inactive.
			if (Settings.MinLevel > _playerService.Level) return false;

			var serverTime = ServerTimeUtils.currentServerTime;
			// The happening is active only while the server time lies within the date range.
			return Settings.DateRange.Contains(serverTime);
		}

		public float TimeLeftToBegin()
		{
			return _timer.TimeLeftToBegin();
		}

		public float TimeLeftToEnd()
		{
			return _timer.TimeLeftToEnd();
		}

		private void OnHappeningBegin()
		{
			MailMessenger.AddMessageToInbox(new FestivalUpdatedMailMessage(Settings.Id, FestivalUpdatedMailMessage.Type.Begin));
			_requireFetchHappenings.Dispatch();
		}

		private void OnHappeningEnd()
		{
			MailMessenger.AddMessageToInbox(new FestivalUpdatedMailMessage(Settings.Id, FestivalUpdatedMailMessage.Type.End));
			_requireFetchHappenings.Dispatch();
		}

		/// <summary>
		/// Reads Settings.Id, so it needs an earlier Apply. Until the next Apply, IsActive returns
		/// false.
		/// </summary>
		protected void Invalidate()
		{
			_timer.StopCoroutines();
			_isInvalid = true;
			MailMessenger.AddMessageToInbox(new FestivalUpdatedMailMessage(Settings.Id, FestivalUpdatedMailMessage.Type.Invalidated));
		}

		/// <summary>
		/// After Dispose, IsActive returns false because the message is cleared.
		/// </summary>
		public void Dispose()
		{
			_timer.StopCoroutines();
			_timer.OnEventBegin.RemoveListener(OnHappeningBegin);
			_timer.OnEventEnd.RemoveListener(OnHappeningEnd);
			_gachaEventSettings = null;
			Settings = null;
		}
	}
}
