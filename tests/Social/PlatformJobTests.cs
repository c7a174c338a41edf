using System.IO;
using Game.Core;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using Zenject;
using static Tests.AppJobs;

namespace Tests.Social
{
	// The platform jobs (achievements, video ads, push, analytics, Facebook, support, deeplinks),
	// run as the program joins them: the host boots the app to the Menu scene and the loaded
	// player, and the outside services are the stand-ins, which never sign in, fill no ad unless
	// the test fills one, give no push token and accept analytics events.
	[Collection("Engine")]
	public class PlatformJobTests
	{
		private const string Me = "standin-player-1";

		private static DiContainer BootMenu()
		{
			return AppJobs.BootMenu(() =>
			{
				Reply("player/lightinfo", new BattleMechs.Client.Message.FullPlayer { name = "Pilot", level = 13 });
				Reply("v3/adv/register", new BattleMechs.Client.Message.IdWithMessage());
				GarageReplies();
				ChestReplies();
				SupportReplies();
			});
		}

		[AppJob]
		public void AchievementsProgressIsKeptButNotReportedWhileNobodyIsSignedIn()
		{
			BootMenu();
			bool loaded = false;

			// The player's requests go one at a time: the menu's own load finishes first.
			Assert.True(RunUntil(() => !Player.waitResponse), Log);

			Player.LoadLightInfo(() => loaded = true, null);

			Assert.True(RunUntil(() => loaded), Log);
			Assert.Equal(13, Player.level);
			Assert.False(Player.isLoggedInSocial);
			Assert.False(UnityEngine.Social.localUser.authenticated);
			// The level-up achievement up to level 6 is reached and waits to be sent.
			Assert.Equal(6, PlayerPrefs.GetInt("achievement_<ACHIEVEMENT_ID_LEVEL_UP_2>___progress", 0));
			Assert.Equal(0, PlayerPrefs.GetInt("achievement_<ACHIEVEMENT_ID_LEVEL_UP_2>___sendedProgress", 0));
		}

		[AppJob]
		public void AVideoAdWatchedForARegularChestSkipsTheChestOnTheServer()
		{
			DiContainer container = BootMenu();
			var chests = container.Resolve<MVCS.Services.Chests.IChestService>();
			BattleMechs.Client.Message.Chest.RegularChestStatusMessage status = null;
			chests.CachedStatus().Then(x => status = x);
			Assert.True(RunUntil(() => status != null), Log);
			var placement = VideoAdInGame.RegularChestSkip;
			Advertisement.TestSetAdReady(placement.ToString(), ShowResult.Finished);
			Assert.True(MenuContext.VideoAdStateService.IsVisible(placement));

			// The player asks for the chest by a video ad on the regular chests screen.
			RegularChestScreen().OnShowVideoAd.Dispatch(new MVCS.View.Chest.Widgets.ChestRewardMessageWrapper());

			// The ad is watched to the end and the server's answer to the skip is the new chest state.
			Assert.True(RunUntil(() => status.RegularChestInfoLite.CurrentCount == 3), Log);
			Assert.Equal(7, MenuContext.VideoAdStateService.VideoAdSetting.BattlesLeft);
		}

		[AppJob]
		public void WithNoVideoAdFilledTheRewardIsNotClaimedAndTheFailureIsReported()
		{
			BootMenu();
			var placement = VideoAdInGame.UpgradePopupProgress;
			// The build's quality preset turns ads on, and the server's switch is on, but no ad is filled.
			Assert.True(PlayerContext.AdsService.IsAdsEnables());
			Assert.False(MenuContext.VideoAdStateService.IsVisible(placement));

			bool rewarded = false;
			ShowResult? failed = null;
			Assert.Null(PlayerContext.AdsService.ShowAd(placement, () => rewarded = true, r => failed = r));
			Assert.False(rewarded);
			Assert.Equal(ShowResult.Failed, failed);
		}

		// The regular chests screen the menu shows, with its view.
		private static MVCS.View.Chest.RegularChestView RegularChestScreen()
		{
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(GameUI.ScreensManager.Screens.Garage)), Log);
			GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.RegularChestsScreen);
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(GameUI.ScreensManager.Screens.RegularChestsScreen)), Log);
			return MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.GetComponentInChildren<MVCS.View.Chest.RegularChestView>();
		}

		[AppJob]
		public void NoPushTokenComesSoNoneIsRegistered()
		{
			BootMenu();
			GCMService push = MenuContext.PushService;

			push.Register(true);
			AppJobs.Host.Step();

			Assert.False(push.HasToken());
			Assert.True(string.IsNullOrEmpty(BattleMechs.Client.AbstractResource.PushId));
		}

		[AppJob]
		public void AFacebookLoginIsRefusedAndThePlayerStaysLoggedOut()
		{
			BootMenu();
			FacebookService facebook = MenuContext.FacebookService;
			bool succeeded = false, failed = false, cancelled = false;

			facebook.LoginFacebook(() => succeeded = true, () => failed = true, () => cancelled = true);

			// The stand-in answers the login as the user's refusal: not logged in, cancelled.
			Assert.True(RunUntil(() => succeeded || failed || cancelled), Log);
			Assert.True(cancelled);
			Assert.False(succeeded || failed);
			Assert.False(FacebookService.IsLoggedIn);
		}

		// The player's garage as shipped, naming the helpdesk the support screens use, with regular
		// chests and video ads switched on.
		private static void GarageReplies()
		{
			string garage = File.ReadAllText(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml"))
				.Replace("<customParamsMessage>", "<customParamsMessage>\n    <helpdesk>Helpshift</helpdesk>")
				.Replace("<RegularChestsEnabled>false<", "<RegularChestsEnabled>true<")
				.Replace("<VideoAdEnabled>false<", "<VideoAdEnabled>true<");
			File.WriteAllText(Path.Combine(Replies, "garagewithtypes2.xml"), garage);
			// The garage a reload gives: the player has reached level 5, with the dream squad on.
			File.WriteAllText(Path.Combine(Replies, "garage2.xml"), garage.Replace("<level>1</level>", "<level>5</level>")
				.Replace("<dreamSquadEnabled>false<", "<dreamSquadEnabled>true<").Replace("</garageReward>", "<title>LEVEL_UP</title></garageReward>"));
		}

		// Not logged in to Facebook, the player reaching level 5 is asked to log in once, though the level up comes twice.
		[AppJob]
		public void ReachingLevelFiveWithTheDreamSquadOnAsksOnceForAFacebookLogin()
		{
			BootMenu();
			for (int i = 0; i < 2; i++)
			{
				bool loaded = false;
				Assert.True(RunUntil(() => !Player.waitResponse), Log);
				Player.Load(() => loaded = true, null);
				Assert.True(RunUntil(() => loaded), Log);
				AppJobs.Host.Step();
			}

			Assert.Equal(5, Player.level);
			Assert.Single(Object.FindObjectsOfType<GameUI.FacebookNeedToLoginPopup>()).Close();
		}

		// Two inviters' rewards and a join-by-post reward come in the player's inbox.
		[AppJob]
		public void InboxReferralRewardsShowOneBonusPopupWithBothAndAJoinRewardTheFriendGift()
		{
			BootMenu();
			var inbox = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.InboxMessage>();
			foreach (var (id, type, key, value) in new[] { ("r1", "INVITEE_REWARD", "name", "Ann"), ("r2", "INVITEE_REWARD", "name", "Bob"), ("g1", "JOIN_BY_POST_REWARD", "mech_type_id", global::Host.GameHost.MechType) })
				inbox.Add(new BattleMechs.Client.Message.InboxMessage { id = id, type = type, parameters = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.StringToString> { new BattleMechs.Client.Message.StringToString { key = key, value = value } } });
			Reply("player/lightinfo", new BattleMechs.Client.Message.FullPlayer { name = "Pilot", level = 13, inboxMessages = inbox });
			Assert.True(RunUntil(() => !Player.waitResponse), Log);

			Player.LoadLightInfo(null, null);

			GameUI.ReferralBonusPopup referral = null;
			GameUI.FbFriendGiftPopup gift = null;
			Assert.True(RunUntil(() => (referral = Object.FindObjectOfType<GameUI.ReferralBonusPopup>()) != null && referral.GetComponentsInChildren<ReferralListItem>().Length == 2
				&& (gift = Object.FindObjectOfType<GameUI.FbFriendGiftPopup>()) != null), Log);
			Assert.Single(Object.FindObjectsOfType<GameUI.ReferralBonusPopup>());
			referral.Close();
			gift.Close();
		}

		// Two regular chests of three, and the third for a watched video ad.
		private static void ChestReplies()
		{
			Reply("chest/regular/status", new BattleMechs.Client.Message.Chest.RegularChestStatusMessage
			{
				ChestRewardMessages = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Chest.ChestRewardMessage>(),
				RegularChestInfoLite = new BattleMechs.Client.Message.Chest.RegularChestInfoLite { CurrentCount = 2, Capacity = 3, ServerDeltaTime = 600000 },
			});
			Reply("chest/regular/video-ad/forward1", new BattleMechs.Client.Message.Chest.RegularChestInfoLite
			{
				CurrentCount = 3, Capacity = 3, ServerDeltaTime = -1,
				VideoAdStateMessage = new BattleMechs.Client.Message.VideoAdStateMessage { BattlesLeft = 7 },
			});
		}

		// The server keeps the player's support info.
		private static void SupportReplies()
		{
			ReplyHangar("v1/support/info", new BattleMechs.Client.Message.GetPlayerSupportInfoResponse
			{
				Info = new BattleMechs.Client.Api.V1.Support.PlayerSupportInfo { Tags = new[] { "vip" } },
			});
		}

		[AppJob]
		public void TheSupportInfoIsFetchedBeforeTheFaqOpens()
		{
			BootMenu();
			Assert.True(Game.Core.HelpshiftService.IsAvailable());
			bool opened = false;

			Assert.NotNull(MenuContext.HelpshiftService.LoadMetaAndShowFaq(() => opened = true, new[] { "faq" }));

			Assert.True(RunUntil(() => opened), Log);
		}

		[AppJob]
		public void ADeeplinkCampaignIsRegisteredForThePlayer()
		{
			BootMenu();

			ApplicationContext.DeeplinkingService.AttachAttributionData("{\"campaign\":\"spring\"}");

			Assert.True(RunUntil(() => PlayerPrefs.HasKey("spring;" + Me)), Log);
		}
	}

	[Collection("Engine")]
	public class PlatformJobProcessTests
	{
		[Fact]
		public void ThePlatformJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(PlatformJobTests));
		}
	}
}
