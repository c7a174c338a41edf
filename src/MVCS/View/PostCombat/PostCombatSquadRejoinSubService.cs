/*
 * Tracks whether the player gets back into their squad after combat and reports the outcome
 * through the SquadRejoined signal. Start attaches a connection-lost watcher only when a squad is
 * active, and Stop detaches it. Squad change mail, an explicit rejoin attempt and the watcher's
 * cancel all funnel into RegisterRejoinResult, which clears the in-progress flag, stores the
 * result and dispatches it. Subscribe and Unsubscribe control the mail path separately from Start
 * and Stop.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;
using MVCS.Services.Player;
using UnityEngine;

using strange.extensions.signal.impl;

namespace MVCS.View.PostCombat
{
	public class PostCombatSquadRejoinSubService : IMailSubscriber<SquadInstanceChangedMessage>
	{
		public Signal<bool> SquadRejoined = new Signal<bool>();
	
		private ConnectionLostResolver _connectionLostResolver;
		
		public bool RejoinedSquad { get; private set; }

		public bool RejoinInProgress { get; private set; }
		
		public void Start()
		{
            var squadService = MenuContext.SquadService;
            if( squadService.HasActive )
			{
                _connectionLostResolver = new SquadConnectionLostResolver();
				_connectionLostResolver.OnCancel += OnResetSquad;
				_connectionLostResolver.Start();
			}
		}

		public void Subscribe()
		{
			MailMessenger.Subscribe(this);
		}
		
		public void Unsubscribe()
		{
			MailMessenger.Unsubscribe(this);
		}
		
		public void Stop()
		{
            if( _connectionLostResolver != null )
            {
                // The handler is detached first, so this service no longer turns the resolver's
                // cancel into a failed rejoin.
                _connectionLostResolver.OnCancel -= OnResetSquad;
                _connectionLostResolver.Stop();
            }
        }

		private void OnResetSquad()
		{
			Debug.Log( "Squad rejoin failed" );
			RegisterRejoinResult( false );
		}

		public void MailReceived( SquadInstanceChangedMessage message )
		{
            var squadService = MenuContext.SquadService;
            // A squad change message that arrives with no active squad is reported as a failure.
            if( !squadService.HasActive )
				OnResetSquad();
			else
            {
				Debug.Log( "Squad rejoin succeeded" );
				RegisterRejoinResult( true );
			}
		}

		public Holder StartRejoinAttempt()
		{
			// Only RegisterRejoinResult clears this flag, so it stays set until a success, a
			// failure or a reset arrives.
			RejoinInProgress = true;

			var squadService = MenuContext.SquadService;
			return squadService.Rejoin( OnRejoinSquadSuccess, OnRejoinSquadFailed );
		}

		private void OnRejoinSquadSuccess()
		{
			RegisterRejoinResult( true );
		}
		
		private void OnRejoinSquadFailed( int status, ResponseError code, ErrorMessage message )
		{
			Debug.LogError( $"{status} ; {code}" );
			// A failed rejoin also leaves the squad before the failure is reported.
			PlayerContext.SquadManager.Leave(null, null);
			OnResetSquad();
		}
		
		private void RegisterRejoinResult( bool result )
		{
			RejoinInProgress = false;
			RejoinedSquad = result;
			SquadRejoined.Dispatch( RejoinedSquad );
		}
	}
}
