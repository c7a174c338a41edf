using BattleMechs.Client.Api.V1.Matchmaking2;
using Game.Core;
using UnityEngine;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Battle
{
	public partial class KeyboardJobTests
	{
		// The hints a new player's wait for players shows (the play button's matchmaking, bot matches
		// off), once the queue has joined; back (Escape) leaves the wait for the garage.
		private static string[] WaitsHints()
		{
			Tests.Screens.ScreenJobTests.PressPlay();
			MatchMakingController matchmaking = MenuContext.MatchmakingController;
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(GameUI.ScreensManager.Screens.Matchmaking) && matchmaking.State == MatchmakerState.Joined), Log);
			string[] hints = OnlineMatchJobTests.ShownHints();
			Input.PressKey(KeyCode.Escape);
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(GameUI.ScreensManager.Screens.Garage) && matchmaking.State == MatchmakerState.Idle), Log);
			return hints;
		}

		// A new player on this device waits for a match: the wait shows the keyboard tutorial hint in
		// the first three waits (which a keyboard device counts itself, each as it is left), and none
		// once they are used up.
		[AppJob]
		public void ANewPlayersWaitForAMatchShowsTheKeyboardHintUntilItsThreeWaitsAreUsedUp()
		{
			AppJobs.BootMenu(Replies, keyboard: true);
			HudJobTests.LeftBotMatch();
			ReplyHangar("matchmaking/join", new JoinMatchmakingResponse { MillisTillEstimatedMatchingFinish = 1000 });
			ReplyHangar("matchmaking/leave", "");
			const string waits = "PreloaderTutorialCountKey";
			int count = PlayerPrefs.GetInt(waits, 3), bots = PlayerPrefs.GetInt("EnableBots");
			PlayerPrefs.SetInt("EnableBots", 0);
			try
			{
				PlayerPrefs.DeleteKey(waits);
				Assert.Equal(new[] { "TutorialHintPc(Clone)" }, WaitsHints());
				PlayerPrefs.SetInt(waits, 0);
				Assert.Empty(WaitsHints());
			}
			finally
			{
				PlayerPrefs.SetInt(waits, count);
				PlayerPrefs.SetInt("EnableBots", bots);
			}
		}
	}
}
