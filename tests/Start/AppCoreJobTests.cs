using System.Collections.Generic;
using BattleMechs.Client.Api.V1;
using Game.Core;
using Game.Mail;
using UnityEngine;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Start
{
	// The app core's jobs in the booted app (its own process; MenuJobTests shows the pattern):
	// settings kept over a start, and mail handed to its subscribers.
	[Collection("Engine")]
	public class AppCoreJobTests
	{
		private sealed class Inbox<T> : IMailSubscriber<T> where T : MailMessage
		{
			public readonly List<T> Received = new List<T>();

			public void MailReceived(T message)
			{
				Received.Add(message);
			}
		}

		[AppJob]
		public void ASettingChangedIsSavedAndReadBackByTheSettingsLoaderOfTheNextStart()
		{
			BootMenu(() => { });
			GameSettingsManager manager = ApplicationContext.GameSettingsManager;
			var updates = new Inbox<GameSettingUpdated<DisplaySensitivitySettings>>();
			MailMessenger.Subscribe(updates);

			// As the battle menu does when it closes; a value outside the borders is dropped.
			manager.DisplaySensitivitySettings.Value = 1.5f;
			manager.DisplaySensitivitySettings.Value = 5f;
			Assert.Single(updates.Received);

			// The app ends (its settings saved), and the next start reads the saved preferences afresh.
			manager.End();
			Application.persistentDataPath = AppJobs.Host.DataPath;
			manager.Begin();

			Assert.Equal(1.5f, manager.DisplaySensitivitySettings.Value);
			MailMessenger.Unsubscribe(updates);
		}

		// A server notification for the clan is long-term mail: delivered at the end of a frame
		// through the app's coroutine runner to every subscriber, the app's clan subscribers among
		// them, which read it (so it is not kept for later subscribers).
		[AppJob]
		public void AClanNotificationIsMailedToItsSubscribersAndReadByTheClanController()
		{
			BootMenu(() => { });
			var inbox = new Inbox<ClanNotificationReceived>();
			MailMessenger.Subscribe(inbox);

			MenuContext.NotificationsDispatcher.Dispatch(NotificationType.CLAN_PROPERTIES_CHANGED, null);
			Assert.Empty(inbox.Received);
			Assert.True(RunUntil(() => inbox.Received.Count == 1), Log);
			Assert.Equal(NotificationType.CLAN_PROPERTIES_CHANGED, inbox.Received[0].NotificationType);

			var later = new Inbox<ClanNotificationReceived>();
			MailMessenger.Subscribe(later);
			RunUntil(() => later.Received.Count > 0);
			Assert.Empty(later.Received);
			Assert.Empty(MailMessenger.FindMessages<ClanNotificationReceived>());

			MailMessenger.Unsubscribe(inbox);
			MailMessenger.Unsubscribe(later);
		}
	}

	public class AppCoreJobProcessTests
	{
		[Fact]
		public void TheAppCoreJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(AppCoreJobTests));
		}
	}
}
