using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Abilities;
using Game.Core;
using Game.Match;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Battle
{
	// The mechs' abilities and the battle tutorial, run as the program joins them: the play button
	// starts a bot match (MatchJobTests), the garage holds a mech of each of the host's ability
	// types after the walker, the player spawns one as the spawn panel's slot and the change
	// confirmation do, and presses its ability's control in the HUD.
	[Collection("Engine")]
	public class AbilityJobTests
	{
		// The match jobs' garage with a mech of each ability type in the hangar slots after the
		// walker's (its id its type), each carrying a gun (the rhino its rush's shield) and a burst
		// gun, and a new player's battle tutorial still to do.
		internal static void GarageReplies()
		{
			MatchJobTests.GarageReplies();
			string mechs = "";
			for (int i = 0; i < GameHost.AbilityMechs.Length; i++)
				mechs += "<MechMessage><hangarSlot>" + (i + 1) + "</hangarSlot><id>" + GameHost.AbilityMechs[i] + "</id><itemId>" + GameHost.AbilityMechs[i]
					+ "</itemId><level>1</level><rank>1</rank><presetIndex>0</presetIndex><slots>" + MatchJobTests.Slot(0, GameHost.AbilityMechs[i] == "rhino" ? "shield" : "gun")
					+ MatchJobTests.Slot(1, "burst") + "</slots></MechMessage>";
			Garage(garage => garage.Replace("</MechMessage></mechs>", "</MechMessage>" + mechs + "</mechs>")
				.Replace("<hangarSlotsCount>" + GameHost.HangarSlots + "<", "<hangarSlotsCount>" + (1 + GameHost.AbilityMechs.Length) + "<").Replace("<showTutorial>false<", "<showTutorial>true<"));
		}

		// The server's garage from now on, changed.
		internal static void Garage(Func<string, string> change)
		{
			foreach (string file in new[] { "garagewithtypes2.xml", "garage2.xml" })
				File.WriteAllText(Path.Combine(Replies, file), change(File.ReadAllText(Path.Combine(Replies, file))));
		}

		// The player's mech of the garage slot, spawned (in place of the one before) in a running
		// match with at least the seconds given still to run.
		internal static Mech Spawned(int slot, float seconds)
		{
			AppJobs.BootMenu(GarageReplies);
			KOHBotMatch match = MatchJobTests.StartedBotMatch(seconds);
			Assert.True(RunUntil(() => match.matchState == MatchState.InProgress), Log);
			bool change = Game.Actor.PlayerActor.instance != null;
			MatchContext.SpawnService.SlotSelected(slot);
			if (change)
				MatchContext.SpawnService.SpawnSelectedMechConfirmed();
			Assert.True(RunUntil(() => Game.Actor.PlayerActor.instance is Mech && ((Mech)Game.Actor.PlayerActor.instance).inventoryId == Player.garage.GetMechBySlot(slot, 0).id), Log);
			return (Mech)Game.Actor.PlayerActor.instance;
		}

		// The ability of the player's mech of the type, spawned, once its control is in the HUD.
		internal static T Spawned<T>(string type, float seconds) where T : Ability
		{
			var ability = Spawned(Array.IndexOf(GameHost.AbilityMechs, type) + 1, seconds).GetComponent<T>();
			Assert.True(RunUntil(() => Control() != null), Log);
			return ability;
		}

		// The button of the ability control the HUD's ability controller placed.
		internal static GameObject Control()
		{
			var buttons = AbilityController.Instance.GetComponentsInChildren<UnityEngine.UI.Button>();
			return buttons.Length == 1 ? buttons[0].gameObject : null;
		}

		internal static List<bool> States(NetworkAbility ability)
		{
			var states = new List<bool>();
			ability.ActiveStateChanged += states.Add;
			return states;
		}

		internal static void Press()
		{
			Assert.True(EventSystem.Click(Control()));
		}

		[AppJob]
		public void EachAbilityMechSpawnsWithItsControlInTheHudAndPressingItRunsTheAbility()
		{
			// A jump: on for its duration, when the mech jumps; its control's icon dims until the
			// ability can act again.
			var jump = Spawned<JumpAbility>("jumper", 3);
			List<bool> states = States(jump);
			UnityEngine.UI.Image icon = Control().transform.parent.Find("_icon").GetComponent<UnityEngine.UI.Image>();
			Press();
			Assert.Equal(new[] { true }, states);
			Assert.True(jump.GetComponent<Animator>().GetBool("jump"));
			Assert.Equal(Color.gray, icon.color);
			Assert.True(RunUntil(() => states.Count == 2), Log);
			Assert.True(RunUntil(() => icon.color == Color.white), Log);

			// The rhino's rush, on the shield of its ability's slot, turns it to its turret's
			// direction and keeps it there until pressed again, its weapon locked meanwhile: the
			// weapon's button dims its icon (its number shown in its colour).
			var rush = Spawned<RhinoRushAbility>("rhino", 2);
			states = States(rush);
			var motion = Game.Common.Iface.FindIface<Game.Actor.IMotion>(rush.actor) as Game.AnimActor.AnimMotion;
			var burst = (Game.Weapon.ShootingWeapon)Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(rush.actor)[1].equipment.components[0];
			Transform button = UnityEngine.Object.FindObjectsOfType<Game.UI.WeaponButton>().Single(b => b.name.StartsWith("_fireButtons") && b.count == 1 && b[0] == burst).transform;
			UnityEngine.UI.Image weaponIcon = button.Find("_icon").GetComponent<UnityEngine.UI.Image>();
			Assert.Equal(Color.white, weaponIcon.color);
			Assert.Equal(Color.white, button.Find("_statusIndicator/label").GetComponent<UnityEngine.UI.Text>().color);
			Press();
			Assert.True(motion.directionLocked);
			Assert.Equal(1, burst.shootingLockCount);
			Assert.Equal(Color.gray, weaponIcon.color);
			Assert.True(RunUntil(() => Control().GetComponent<UnityEngine.UI.Button>().interactable), Log);
			Press();
			Assert.Equal(new[] { true, false }, states);
			Assert.False(motion.directionLocked);
			Assert.Equal(0, burst.shootingLockCount);
			Assert.Equal(Color.white, weaponIcon.color);

			// The bastion's siege makes it heavier.
			var siege = Spawned<BastionSiegeAbility>("bastion", 2);
			Press();
			Assert.Equal(3, siege.GetComponent<Rigidbody>().mass);

			// The jammer hides it for a while, and once its cooldown ends it can hide it again.
			var jammer = Spawned<JammerAbility>("jammer", 5);
			var actor = (Game.ActorTools.BaseCombatActor)jammer.actor;
			states = States(jammer);
			Press();
			Assert.True(actor.stealth);
			Assert.True(RunUntil(() => !actor.stealth), Log);
			Assert.True(RunUntil(() => Control().GetComponent<UnityEngine.UI.Button>().interactable), Log);
			Press();
			Assert.Equal(new[] { true, false, true }, states);

			// The carnage's wings show while it is on.
			var wings = Spawned<CarnageWingsAbility>("carnage", 3).transform.Find("Wings").gameObject;
			Press();
			Assert.True(wings.activeSelf);
			Assert.True(RunUntil(() => !wings.activeSelf), Log);

			// The swap locks the first weapon and frees the second.
			var swap = Spawned<AbilitySwapEquipment>("swapper", 2);
			var slots = Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(swap.actor);
			Func<int, int> locks = slot => ((Game.Weapon.ShootingWeapon)slots[slot].equipment.components[0]).shootingLockCount;
			Assert.Equal(new[] { 0, 1 }, new[] { locks(0), locks(1) });
			Press();
			Assert.True(RunUntil(() => locks(0) == 1 && locks(1) == 0), Log);

			// The charges: each use takes one, shown on the control's bar, until none is left.
			var charges = Spawned<NetworkAbilityWithCharges>("charger", 4);
			states = States(charges);
			var bar = Control().transform.parent.Find("_abilityChargeView/_reloadingProgress").GetComponent<Game.UI.ImageFloatValueRange>();
			Press();
			Assert.True(RunUntil(() => states.Count == 2 && Control().GetComponent<UnityEngine.UI.Button>().interactable), Log);
			Assert.InRange(bar.fillAmount, 0.5f, 0.99f);
			Press();
			Assert.True(RunUntil(() => states.Count == 4), Log);
			Assert.InRange(bar.fillAmount, 0, 0.49f);
			Assert.False(Control().GetComponent<UnityEngine.UI.Button>().interactable);

			// The shield: a click on its control's panel of the ready state turns it on for its
			// duration, showing its shield and its control's panel of that state with its time left,
			// then it cools down.
			var shield = Spawned<NetworkAbilityCustomizable>("shield", 2);
			Assert.Equal("Ready", shield.CurrentState.Id);
			Assert.Equal("Ready", Control().name);
			Press();
			Assert.Equal("Shield", shield.CurrentState.Id);
			Assert.True(shield.transform.Find("Shield").gameObject.activeSelf);
			Assert.True(Control().transform.parent.Find("Shield").gameObject.activeSelf);
			Assert.False(Control().transform.parent.Find("Ready").gameObject.activeSelf);
			var timeLeft = Control().GetComponentInChildren<Game.UI.ImageFloatValueRange>();
			Assert.Equal(1, timeLeft.fillAmount, 2);
			Assert.True(RunUntil(() => timeLeft.fillAmount < 0.9f), Log);
			Assert.True(RunUntil(() => shield.CurrentState.Id == "Cooldown"), Log);
			Assert.False(shield.transform.Find("Shield").gameObject.activeSelf);
		}

		// The server's garage tells whether the player still needs the battle tutorial: a new
		// player's match shows it, at its first step; once the garage the menu loads after it says
		// the player is past it, the next match shows none.
		[AppJob]
		public void ANewPlayersMatchShowsTheBattleTutorialAndAPlayerPastItGetsNone()
		{
			Spawned(0, float.MaxValue);
			var tutorial = UnityEngine.Object.FindObjectOfType<TutorialController>();
			Assert.NotNull(tutorial);
			Assert.True(RunUntil(() => tutorial.transform.Find("_descriptionBoard").gameObject.activeSelf && tutorial.transform.Find("HintMOVE").gameObject.activeSelf), Log);

			Garage(garage => garage.Replace("<showTutorial>true<", "<showTutorial>false<"));
			try
			{
				Spawned(0, float.MaxValue);
				Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialController>());
			}
			finally
			{
				Garage(garage => garage.Replace("<showTutorial>false<", "<showTutorial>true<"));
			}
		}
	}

	[Collection("Engine")]
	public class AbilityJobProcessTests
	{
		[Fact]
		public void TheAbilityJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(AbilityJobTests));
		}
	}
}
