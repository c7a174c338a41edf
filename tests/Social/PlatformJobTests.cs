using System.IO;
using Game.Core;
using UnityEngine;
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
		public void NoVideoAdIsShownForARewardWhileAdsAreOffEvenWhenOneIsFilled()
		{
			BootMenu();
			var placement = VideoAdInGame.UpgradePopupProgress;
			Assert.False(PlayerContext.AdsService.IsReady(placement));
			Assert.False(MenuContext.VideoAdStateService.IsVisible(placement));

			UnityEngine.Advertisements.Advertisement.TestSetAdReady(null, UnityEngine.Advertisements.ShowResult.Finished);

			// The build's quality settings keep ads off, so the service never started the ads SDK
			// and knows no placement: the filled ad is not shown and no reward is claimed.
			Assert.False(PlayerContext.AdsService.IsAdsEnables());
			bool rewarded = false, failed = false;
			Assert.Null(PlayerContext.AdsService.ShowAd(placement, () => rewarded = true, r => failed = true));
			Assert.False(rewarded);
			Assert.False(failed);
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

		// The server names the helpdesk the support screens use, and keeps the player's support info.
		private static void SupportReplies()
		{
			string garage = File.ReadAllText(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml"));
			File.WriteAllText(Path.Combine(Replies, "garagewithtypes2.xml"), garage.Replace("<customParamsMessage>", "<customParamsMessage>\n    <helpdesk>Helpshift</helpdesk>"));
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
