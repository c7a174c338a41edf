using System.Linq;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Battle
{
	public partial class KeyboardJobTests
	{
		// The key hint under a HUD control, shown (its text and picture on): what it reads.
		private static string KeyHint(Transform control)
		{
			Component hint = control.GetComponentsInChildren<Component>(true).Single(c => c.GetType().Name == "KeyboardLabel");
			Assert.True(hint.gameObject.activeInHierarchy && hint.GetComponent<Image>().enabled);
			Text text = hint.GetComponentInChildren<Text>();
			Assert.True(text.enabled);
			return text.text;
		}

		// The weapon button of the weapon.
		private static WeaponButton WeaponButtonOf(object weapon)
		{
			return UnityEngine.Object.FindObjectsOfType<WeaponButton>().Single(b => b.name.StartsWith("_fireButtons") && b.count == 1 && b[0] == weapon);
		}

		// A weapon button's number as it shows: its text, its colour and whether its picture is on.
		private static (string, Color, bool) ShownNumber(WeaponButton button)
		{
			Text label = button.transform.Find("_statusIndicator/label").GetComponent<Text>();
			Assert.True(label.gameObject.activeInHierarchy && label.enabled);
			return (label.text, label.color, button.transform.Find("_statusIndicator/back").GetComponent<Image>().enabled);
		}

		// The HUD shows the keys: ESC by the menu button, LMB by the fire-all button, Tab by the
		// lock button, and the weapons' buttons their numbers 1 and 2, bright while selected.
		[AppJob]
		public void TheHudShowsItsKeysAndEachWeaponButtonsNumber()
		{
			Mech player = Spawned();
			Transform ui = UnityEngine.Object.FindObjectOfType<GameplayUI>().transform;
			Assert.Equal("ESC", KeyHint(ui.Find("_menuButton")));
			Assert.Equal("LMB", KeyHint(ui.Find("_hud/LookPad/_weaponManager/_fireAllButton")));
			Assert.Equal("TAB", KeyHint(ui.Find("_hud/Target/Lock/_btn")));
			// No other hint shows, and only the two weapons' buttons show a number.
			Assert.Equal(3, ui.GetComponentsInChildren<Component>().Count(c => c.GetType().Name == "KeyboardLabel"));
			Assert.Equal(new[] { "1", "2" }, ui.GetComponentsInChildren<WeaponStatusIndicator>().Where(n => n.GetComponentInChildren<Text>() != null).Select(n => n.GetComponentInChildren<Text>().text).OrderBy(t => t));
			Assert.Equal(("1", Color.white, true), ShownNumber(WeaponButtonOf(SlotWeapon(player, 0))));
			Assert.Equal(("2", Color.white, true), ShownNumber(WeaponButtonOf(SlotWeapon(player, 1))));
		}

		// A new player on this device (the battle tutorial not played through on it, which a
		// keyboard device keeps count of itself) starts a match: it shows the battle tutorial's
		// keyboard variant, not the touch one, at its first step.
		[AppJob]
		public void ANewPlayersMatchShowsTheKeyboardVariantOfTheBattleTutorial()
		{
			AppJobs.BootMenu(Replies, keyboard: true);
			const string played = "BattleTutorialCountKey";
			int count = PlayerPrefs.GetInt(played, 1);
			PlayerPrefs.DeleteKey(played);
			try
			{
				HudJobTests.LeftBotMatch();
				Spawned();

				var tutorial = UnityEngine.Object.FindObjectOfType<TutorialControllerGameroom>();
				Assert.NotNull(tutorial);
				Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialController>());
				Assert.True(RunUntil(() => tutorial.transform.Find("_descriptionBoard").gameObject.activeSelf && tutorial.transform.Find("HintMOVE").gameObject.activeSelf), Log);
			}
			finally
			{
				PlayerPrefs.SetInt(played, count);
			}
		}
	}
}
