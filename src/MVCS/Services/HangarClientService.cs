/*
 * Turns the hangar client's connection events and HangarClientStateChanged mail into injected
 * signals. Initialize attaches the event handler and the mail subscription, and Dispose detaches
 * both, so the two calls belong together. A connection change is mapped to ConnectionEstablished
 * or ConnectionLost by reading Connected at the moment the event fires.
 */
using System;
using Game.Common;
using Game.Core;
using Game.Mail;
using strange.extensions.signal.impl;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.Services
{
	public class HangarClientService : IHangarClientService, IInitializable, IDisposable, IMailSubscriber<HangarClientStateChanged>
	{		
		[Inject] private ConnectionLost _onConnectionLost;
		[Inject] private ConnectionEstablished _onConnectionEstablished;
		[Inject] private ClienStateChanged _onClienStateChanged;
	
		public class ConnectionLost : Signal {}
        public class ConnectionEstablished : Signal {}
		public class ClienStateChanged : Signal<HangarClientState, HangarClientState> {}

		/// <summary>
		/// Read live from the client on every call; nothing is cached.
		/// </summary>
		public bool IsConnected 
		{ 
			get { return ApplicationContext.HangarClient.Connected; }
		}
	
		public void Initialize()
		{
			ApplicationContext.HangarClient.onConnectionStateChanged += ConnectionStateChangedHandler;

			MailMessenger.Subscribe<HangarClientStateChanged>(this);
		}

		public void Dispose()
		{
			ApplicationContext.HangarClient.onConnectionStateChanged -= ConnectionStateChangedHandler;
			
			MailMessenger.Unsubscribe<HangarClientStateChanged>(this);
		}

		private void ConnectionStateChangedHandler()
		{
			if (IsConnected)
			{
				_onConnectionEstablished.Dispatch();
			}
			else
			{
				_onConnectionLost.Dispatch();
			}
		}

		public void MailReceived(HangarClientStateChanged message)
		{
			// The signal carries the new state first and the previous state second.
			_onClienStateChanged.Dispatch(message.State, message.PrevState);
		}
	}
}
