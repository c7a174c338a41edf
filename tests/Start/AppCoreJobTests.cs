using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;
using GameUI;
using UnityEngine;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Start
{
	// The app core's jobs in the booted app (its own process; MenuJobTests shows the pattern):
	// mail handed to its subscribers, the shipped localization, the UI root's fade and its error
	// popup (the quit, which ends the app, has a start of its own: AppQuitJobTests).
	[Collection("Engine")]
	public class AppCoreJobTests
	{
		internal sealed class Inbox<T> : IMailSubscriber<T> where T : MailMessage
		{
			public readonly List<T> Received = new List<T>();

			public void MailReceived(T message)
			{
				Received.Add(message);
			}
		}

		// A matchmaker that only notes the rooms it is sent to.
		private sealed class Matchmaker : IServerMatchmaker
		{
			public readonly List<string> Rooms = new List<string>();

			public event System.Action<MatchmakerState> MatchmakerStateChangedEvent { add { } remove { } }
			public long? MillisTillEstimatedMatchingFinish { get { return null; } }
			public MatchmakerState State { get { return MatchmakerState.Joined; } }
			public void GoToMatch(GameRoomInfo roomInfo, string analyticsSource) { Rooms.Add(roomInfo.GameId); }
			public void StopMatchmaking() { }
			public void StartMatchmaking(List<GameMode> gameModes, GameType gameType, System.Action onFailed) { }
			public void KickedFromMatchMaking() { }
			public void Dispose() { }
			public void HandleDisconnect() { }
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

		// A hangar's room notice is mail for the matchmaker listening: it goes to the room and
		// reads the notice, so a later listening (the next matchmaking) is not sent there again.
		[AppJob]
		public void ARoomCreatedNoticeSendsTheListeningMatchmakerToItsRoomOnce()
		{
			BootMenu(() => { });
			var matchmaker = new Matchmaker();
			var notifier = new MatchMakingEventsNotifier();
			notifier.StartListeningNotifications(matchmaker);

			MenuContext.NotificationsDispatcher.Dispatch(NotificationType.GameRoomCreated,
				new GameRoomCreated { GameRoom = new GameRoomInfo { GameId = "room-1" } });
			Assert.True(RunUntil(() => matchmaker.Rooms.Count == 1), Log);
			notifier.EndListeningNotification();

			notifier.StartListeningNotifications(matchmaker);
			RunUntil(() => matchmaker.Rooms.Count > 1);
			Assert.Single(matchmaker.Rooms);
			notifier.EndListeningNotification();
		}

		// The first scene reads the localization shipped in the streaming assets, which on Android
		// sit inside the APK.
		[AppJob]
		public void TheShippedLocalizationIsReadFromTheStreamingAssets()
		{
			BootMenu(() => { });

			Assert.True(Game.Localization.Localization.IsInitialized, Log);
			Assert.Equal("en", Game.Localization.Localization.Language);
			Assert.Equal("A new version of the game is out. Please update to keep playing.", Game.Localization.Localization.GetText("Force update", false));
			Assert.DoesNotContain("streaming assets folder failed", Log);
		}

		// As a screen part swaps the mech under it: the screen is frozen under the fade (captured and
		// blurred), then revealed.
		[AppJob]
		public void TheUIRootsFadeFreezesTheScreenThenRevealsIt()
		{
			BootMenu(() => { });
			// Once the menu's first screen (the garage) has faded in, which leaves the fade inactive.
			Assert.True(RunUntil(() => !MenuContext.CoreGameUI.UIRoot.ScreensManager.InTransition), Log);
			FadeInOutController fade = MenuContext.CoreGameUI.UIRoot.FadeInOutController;
			float frozenAlpha = -1;
			bool revealed = false;

			ApplicationContext.CoroutineRunner.Start(FreezeThenReveal(fade, alpha => frozenAlpha = alpha, () => revealed = true));

			Assert.True(RunUntil(() => revealed), Log);
			Assert.Equal(1f, frozenAlpha);
			Assert.Equal(0f, fade.canvasGroup.alpha);
			Assert.False(fade.gameObject.activeSelf);
			Assert.DoesNotContain("FadeInOutController", Log);
		}

		// As the garage loader tells of a failed load: the error popup shows its text with its one
		// button, whose click runs the popup's action and closes it; a newer error popup closes the
		// one before it.
		[AppJob]
		public void AnErrorPopupShowsItsTextAndClosesWhenItsButtonIsClickedOrANewerOneOpens()
		{
			BootMenu(() => { });
			bool ok = false;

			UniversalPopup earlier = ErrorPopup.Create("Try later");
			UniversalPopup popup = ErrorPopup.Create("No connection", () => ok = true, "Retry");

			Assert.True(RunUntil(() => earlier == null && popup.gameObject.activeInHierarchy), Log);
			Assert.Equal("No connection", popup.InfoText);
			Assert.Single(popup.ButtonsContainer.ButtonList);

			Tests.Menu.PopupJobTests.Click(popup.ButtonsContainer.ButtonList[0], "_button");

			Assert.True(ok);
			Assert.True(RunUntil(() => popup == null), Log);
		}

		private static IEnumerator FreezeThenReveal(FadeInOutController fade, System.Action<float> frozen, System.Action revealed)
		{
			// Run by the screen part, as its own coroutine.
			yield return fade.FreezeScreen();
			frozen(fade.canvasGroup.alpha);
			fade.StartFadeIn(revealed);
		}
	}

	// The app's quit, in a start of its own (nothing runs after it): the engine destroys the
	// objects (the app's context ends) and saves the preferences, so settings chosen before it are
	// read by the settings loader of the next start.
	[Collection("Engine")]
	public class AppQuitJobTests
	{
		[AppJob]
		public void ASettingChangedIsSavedAtQuitAndReadBackByTheSettingsLoaderOfTheNextStart()
		{
			BootMenu(() => { });
			GameSettingsManager manager = ApplicationContext.GameSettingsManager;
			var updates = new AppCoreJobTests.Inbox<GameSettingUpdated<DisplaySensitivitySettings>>();
			MailMessenger.Subscribe(updates);

			// As the battle menu does when it closes; a value outside the borders is dropped.
			manager.DisplaySensitivitySettings.Value = 1.5f;
			manager.DisplaySensitivitySettings.Value = 5f;
			Assert.Single(updates.Received);
			// As the settings menu stores it: into the preferences, not yet to disk.
			manager.ActorMarkerHealthBarSettings.ShowSetting = ActorMarkerHealthBarSettings.ShowSettings.On;

			Application.Quit();
			AppJobs.Host.Step();
			Assert.True(EngineLoop.HasQuit);
			// The next start reads the saved preferences afresh.
			Application.persistentDataPath = AppJobs.Host.DataPath;
			manager.Begin();

			Assert.Equal(1.5f, manager.DisplaySensitivitySettings.Value);
			Assert.Equal(ActorMarkerHealthBarSettings.ShowSettings.On, manager.ActorMarkerHealthBarSettings.ShowSetting);
		}
	}

	public class AppQuitJobProcessTests
	{
		[Fact]
		public void TheAppQuitJobPassesInAStartOfItsOwn()
		{
			AppJobs.RunInOwnProcess(typeof(AppQuitJobTests));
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
