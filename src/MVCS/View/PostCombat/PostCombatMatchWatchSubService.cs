/*
 * Relays the progress of the last match's battle result to an IMatchLoadEventsReceiver. Init
 * reports Loaded at once when results are already complete, and StartedLoading otherwise. After
 * that, the match info's final, intermediate and error events map to Loaded, Loading and
 * LoadingError. Logger mail keeps the handlers on the current match info by attaching on change
 * and detaching before removal.
 */
using Game.Core;
using Game.Logger;
using Game.Mail;

namespace MVCS.View.PostCombat
{
	public class PostCombatMatchWatchSubService : IMailSubscriber<LoggerChangedMailMessage>, IMailSubscriber<LoggerAboutToBeRemovedMailMessage>
	{
		private IMatchLoadEventsReceiver _receiver;

		public PostCombatMatchWatchSubService() { }

		/// <summary>
		/// Init has to run before any event arrives, because each handler calls _receiver without a
		/// null check.
		/// </summary>
		public void Init(IMatchLoadEventsReceiver receiver)
		{
			_receiver = receiver;
			if (MatchUIUtils.CheckResultsCompleted(ApplicationContext.MatchStorage.LastMatchInfo))
			{
				_receiver.Loaded(ApplicationContext.MatchStorage.LastMatchInfo.battleResult);
			}
			else
			{
				_receiver.StartedLoading();
			}
		}

		public void Subscribe()
		{
			MailMessenger.Subscribe<LoggerChangedMailMessage>(this);
			MailMessenger.Subscribe<LoggerAboutToBeRemovedMailMessage>(this);
			// Attaches to the match info already present at subscribe time, not only to ones
			// announced by mail.
			var matchInfo = ApplicationContext.MatchStorage.LastMatchInfo;
			if (matchInfo != null)
			{
				SubscribeToMatch(matchInfo);
			}
		}

		public void Unsubscribe()
		{
			MailMessenger.Unsubscribe<LoggerChangedMailMessage>(this);
			MailMessenger.Unsubscribe<LoggerAboutToBeRemovedMailMessage>(this);
			// Mirrors Subscribe so that the stored match info stops calling this receiver.
			var matchInfo = ApplicationContext.MatchStorage.LastMatchInfo;
			if (matchInfo != null)
			{
				UnsubscribeFromMatch(matchInfo);
			}
		}

		void SubscribeToMatch(IMatchInfo info)
		{
			info.battleResultRecievedEvent += OnBattleResultRecieved;
			info.intermediateBattleResultRecievedEvent += OnIntermediateResultRecieved;
			info.battleResultErrorEvent += OnBattleResultError;
		}

		void UnsubscribeFromMatch(IMatchInfo info)
		{
			info.battleResultRecievedEvent -= OnBattleResultRecieved;
			info.intermediateBattleResultRecievedEvent -= OnIntermediateResultRecieved;
			info.battleResultErrorEvent -= OnBattleResultError;
		}

		private void OnBattleResultRecieved(BattleResultInfo info)
		{
			_receiver.Loaded(info);
		}

		private void OnIntermediateResultRecieved(BattleResultInfo info)
		{
			_receiver.Loading(info);
		}

		void OnBattleResultError()
		{
			_receiver.LoadingError();
		}

		public void MailReceived(LoggerChangedMailMessage message)
		{
			if (message != null && message.MatchInfo != null)
			{
				SubscribeToMatch(message.MatchInfo);
			}
		}

		public void MailReceived(LoggerAboutToBeRemovedMailMessage message)
		{
			if (message != null && message.MatchInfo != null)
			{
				UnsubscribeFromMatch(message.MatchInfo);
			}
		}
	}
}
