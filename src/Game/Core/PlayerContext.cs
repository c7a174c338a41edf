/*
 * Player context whose Begin subscribes to PlayerReloadMailMessage and whose End unsubscribes.
 * Receiving that message ends the context named "PlayerContext".
 */
using MVCS.Services;
using Game.Shards;
using Game.Mail;
using UnityEngine;

namespace Game.Core
{
	public class PlayerContext : Context, IMailSubscriber<PlayerReloadMailMessage>
	{
		[Inject]
		public static AdsService AdsService;
		[Inject]
		public static ShardsService ShardsService;

		[Inject]
		private static SquadManager _squadManager;

		[Inject]
		public static DuelManager DuelManager;

		/// <summary>
		/// Exposes the private injected SquadManager only through the ISquadManager interface.
		/// </summary>
		public static ISquadManager SquadManager
		{
			get { return _squadManager; }
		}

		public override void Build()
		{
			base.Build();
		}

		public override void Begin()
		{
			base.Begin();
			// Subscribes after base.Begin, and End unsubscribes before base.End, so messages
			// arrive only while the base context is running.
			MailMessenger.Subscribe<PlayerReloadMailMessage>(this);
		}

		public override void End()
		{
			MailMessenger.Unsubscribe<PlayerReloadMailMessage>(this);
			base.End();
		}

		public void MailReceived(PlayerReloadMailMessage message)
		{
			App.Instance.EndContext("PlayerContext");
		}
	}
}
