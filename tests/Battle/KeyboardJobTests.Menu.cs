using Game.Core;
using GameUI;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
	public partial class KeyboardJobTests
	{
		// The player holds Escape: the battle menu opens, as the menu button beside its hint opens
		// it; Escape again closes it.
		[AppJob]
		public void TheEscapeKeyOpensTheBattleMenuAndClosesIt()
		{
			Spawned();
			GameObject menu = UnityEngine.Object.FindObjectOfType<GameplayUI>().GetComponentInChildren<BattleMenuView>(true).gameObject;
			BattleViewsNavigator views = MatchContext.BattleViewsNavigator;
			Assert.False(menu.activeSelf || views.AnyViewVisible());
			try
			{
				WhileHeld(HeldKey(KeyCode.Escape), () => { });
				Assert.True(menu.activeSelf && views.AnyViewVisible());
				WhileHeld(HeldKey(KeyCode.Escape), () => { });
				Assert.False(menu.activeSelf || views.AnyViewVisible());
			}
			finally
			{
				// The menu left closed for the class's other jobs.
				views.HideAll();
			}
		}
	}
}
