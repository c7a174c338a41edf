/*
 * Polls the match connection once a second on the application coroutine runner and reports only
 * changes of state. On a disconnect it starts a timer that counts whole seconds up to 20, raising
 * TimeChangedEvent on each tick and TimerExpiredEvent at the limit. Reconnecting stops the timer
 * and resets the count to 0. A join-timeout mail forces a disconnect and expiry at the next poll.
 * Terminate must be called to stop polling and drop the mail subscription.
 */
using Game.Core;
using Game.Mail;
using Scripts.Utils;
using System;
using System.Collections;
using UnityEngine;

namespace GameUI
{
	public class BattleConnectionModel : IMailSubscriber<MatchJoinTimeoutMessage>
	{
		public event Action<float> TimeChangedEvent;
		public event Action<bool> MatchConnectionChangedEvent;
		public event Action TimerExpiredEvent;

		private Coroutine _connectionCheckCoroutine;
		private Coroutine _timerCoroutine;
		private bool _isMatchConnected;
		private bool _joinTimeout;
		private bool _needCheck = true;

		private float _timeSinceDisconnect;
		/// <summary>
		/// Every assignment raises TimeChangedEvent, including the reset to 0 in
		/// StopTimerCoroutine, so the view also sees the cleared time.
		/// </summary>
		private float TimeSinceDisconnect {
			get { return _timeSinceDisconnect; }
			set {
				_timeSinceDisconnect = value;
				TimeChangedEvent.SafeInvoke(_timeSinceDisconnect);
			}
		}
		private const float ReconnectTimeLimit = 20f;

		public BattleConnectionModel() {
			_connectionCheckCoroutine = ApplicationContext.CoroutineRunner.Start(CheckMatchState());
			MailMessenger.Subscribe<MatchJoinTimeoutMessage>(this);
		}

		public void Terminate() {
			if (_connectionCheckCoroutine != null && ApplicationContext.CoroutineRunner != null) {
				ApplicationContext.CoroutineRunner.Stop(_connectionCheckCoroutine);
			}
			_connectionCheckCoroutine = null;
			StopTimerCoroutine();
			MailMessenger.Unsubscribe<MatchJoinTimeoutMessage>(this);
		}

		public void MailReceived(MatchJoinTimeoutMessage message) {
			// Only a flag is set here. The next poll in SetIsMatchConnected acts on it.
			_joinTimeout = true;
		}

		private IEnumerator CheckMatchState() {
			WaitForSeconds waitInstruction = new WaitForSeconds(1);
			while (true) {
				SetIsMatchConnected(Game.Match.Match.IsConnected());

				yield return waitInstruction;
			}
		}

		private IEnumerator TimerCoroutine() {
			WaitForSeconds waitInstruction = new WaitForSeconds(1);
			// The wait comes before each increment, so the values 1 through 20 are reported about
			// a second apart before expiry fires.
			while (TimeSinceDisconnect < ReconnectTimeLimit) {
				yield return waitInstruction;
				TimeSinceDisconnect++;
			}
			TimerExpiredEvent.SafeInvoke();
		}

		private void StopTimerCoroutine() {
			TimeSinceDisconnect = 0;
			if (_timerCoroutine != null) {
				ApplicationContext.CoroutineRunner.Stop(_timerCoroutine);
				_timerCoroutine = null;
			}
		}
		private void SetIsMatchConnected(bool value) {
			// A pending timeout overrides the real state and is used up once. It reports a
			// disconnect and expiry at once, without the timer.
			if (_joinTimeout) {
				_joinTimeout = false;
				MatchConnectionChangedEvent.SafeInvoke(false);
				TimerExpiredEvent.SafeInvoke();
				return;
			}

			// _isMatchConnected starts false, so a first poll that finds no connection raises
			// nothing and starts no timer.
			if (_isMatchConnected == value) {
				return;
			}

			_isMatchConnected = value;
			MatchConnectionChangedEvent.SafeInvoke(_isMatchConnected);

			if (!_isMatchConnected) {
				_timerCoroutine = ApplicationContext.CoroutineRunner.Start(TimerCoroutine());
			} else {
				StopTimerCoroutine();
			}
		}
	}
}
