/*
 * Tracks an attempt to get back into an active duel after combat and reports the outcome through
 * the Rejoined event. Start watches for a lost connection only when a duel is active. Rejoin asks
 * the duel service to rejoin, and kick or local duel change mail can also settle the attempt.
 * Every outcome goes through RegisterRejoinResult, which clears RejoinInProgress, stores the
 * result and raises the event. Subscribe/Unsubscribe and Start/Stop are separate pairs.
 */
using System;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;
using Game.Mail.DuelMailMessages;
using MVCS.Services.Duel;
using Scripts.Utils;
using GameUI;
using UnityEngine;

namespace MVCS.View.PostCombat
{
	public class PostCombatDuelRejoinSubService : IMailSubscriber<DuelKickedMessage>, IMailSubscriber<DuelChangedLocalMessage>
	{
		public event Action<bool> Rejoined;

		public bool RejoinedDuel
		{
			get;
			private set;
		}

		public bool RejoinInProgress
		{
			get;
			private set;
		}

		private ConnectionLostResolver _connectionLostResolver;

		public PostCombatDuelRejoinSubService() { }

		public void Start()
		{
			var duelService = MenuContext.DuelService;
			if (duelService.HasActive)
			{
				// Cancelling on the resolver counts as a failed rejoin, via OnResetDuel.
				_connectionLostResolver = new DuelConnectionLostResolver();
				_connectionLostResolver.OnCancel += OnResetDuel;
				_connectionLostResolver.Start();
			}
		}

		public void Subscribe()
		{
			MailMessenger.Subscribe<DuelKickedMessage>(this);
			MailMessenger.Subscribe<DuelChangedLocalMessage>(this);
		}

		public void Unsubscribe()
		{
			MailMessenger.Unsubscribe<DuelKickedMessage>(this);
			MailMessenger.Unsubscribe<DuelChangedLocalMessage>(this);
		}

		public void Stop()
		{
			if (_connectionLostResolver != null)
			{
				_connectionLostResolver.OnCancel -= OnResetDuel;
				_connectionLostResolver.Stop();
			}
		}

		public Holder Rejoin()
		{
			RejoinInProgress = true;
			var duelService = MenuContext.DuelService;

			return duelService.Rejoin(OnRejoinDuelSuccess, OnRejoinDuelFailed);
		}

		public void MailReceived(DuelKickedMessage message)
		{
			DuelErrorPopup.CreateKicked(message, null);
			RegisterRejoinResult(false);
		}

		public void MailReceived(DuelChangedLocalMessage message)
		{
			var duelService = MenuContext.DuelService;
			// A local duel change settles the attempt by whether a duel is still active
			// afterwards.
			RegisterRejoinResult(duelService.HasActive);
		}

		void OnRejoinDuelSuccess()
		{
			RegisterRejoinResult(true);
		}

		void OnRejoinDuelFailed(int status, ResponseError code, ErrorMessage message)
		{
			UnityEngine.Debug.LogError($"{status} ; {code}");
			// The player leaves the duel before false is reported, so a failed rejoin does not
			// leave a half-joined duel behind.
			PlayerContext.DuelManager.LeaveDuel();
			RegisterRejoinResult(false);
		}

		void OnResetDuel()
		{
			RegisterRejoinResult(false);
		}

		void RegisterRejoinResult(bool result)
		{
			RejoinInProgress = false;
			RejoinedDuel = result;
			Rejoined.SafeInvoke(RejoinedDuel);
		}
	}
}
