using GameUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Battle
{
	public partial class KeyboardJobTests
	{
		// The pointer hides while the match runs; the player's click on the menu button opens the
		// battle menu and shows it, and the menu's close button hides it again. The pointer icon is
		// set on the native services' own thread, so each change is waited for over frames.
		[AppJob]
		public void ThePointerHidesInTheMatchAndShowsWhileTheBattleMenuIsOpen()
		{
			Spawned();
			var pointer = ZENRIVAN.NativeServices.PlatformManagement.CurrentDevice.Cursor;
			Transform ui = UnityEngine.Object.FindObjectOfType<GameplayUI>().transform;
			GameObject menu = ui.GetComponentInChildren<BattleMenuView>(true).gameObject;
			Assert.True(RunUntil(() => !pointer.Visible), Log);

			try
			{
				Assert.True(EventSystem.Click(ui.Find("_menuButton").GetComponentInChildren<Button>().gameObject));
				Assert.True(menu.activeSelf);
				Assert.True(RunUntil(() => pointer.Visible), Log);
			}
			finally
			{
				if (menu.activeSelf)
					EventSystem.Click(menu.transform.Find("OnCloseButtonClick").gameObject);
			}
			Assert.False(menu.activeSelf);
			Assert.True(RunUntil(() => !pointer.Visible), Log);
		}
	}
}
