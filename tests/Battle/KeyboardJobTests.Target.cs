using System.Linq;
using Game.Match;
using Game.Weapon;
using UnityEngine;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Battle
{
	public partial class KeyboardJobTests
	{
		// The player's two weapons, emptied, stay so until the player holds R: both reload, neither
		// can shoot meanwhile and the fire-all button's icon dims; once they are full it is bright.
		[AppJob]
		public void TheRKeyReloadsTheEmptiedWeaponsAndTheFireAllIconDimsMeanwhile()
		{
			Mech player = Spawned();
			ShootingWeapon[] weapons = { SlotWeapon(player, 0), SlotWeapon(player, 1) };
			UnityEngine.UI.Image icon = UnityEngine.Object.FindObjectsOfType<Game.UI.WeaponButton>().Single(b => b.name == "_fireAllButton").transform.Find("_icon").GetComponent<UnityEngine.UI.Image>();
			Assert.True(RunUntil(() => weapons.All(w => !w.isReloading)), Log);
			foreach (ShootingWeapon weapon in weapons)
				weapon.ReloadImmediate(0);
			AppJobs.Host.Step();
			Assert.All(weapons, w => Assert.False(w.isReloading || w.ammo > 0));
			Assert.Equal(Color.white, icon.color);

			Input.HoldKey(KeyCode.R);
			AppJobs.Host.Step();
			Input.ReleaseKey(KeyCode.R);
			Assert.All(weapons, w => Assert.True(w.isReloading && w.isShootingLockedByReload));
			Assert.Equal(Color.gray, icon.color);
			Assert.True(RunUntil(() => weapons.All(w => !w.isReloading)), Log);
			Assert.All(weapons, w => Assert.Equal(w.ammoCapacity, w.ammo));
			Assert.Equal(Color.white, icon.color);
		}

		// Aimed at the bot, with a second enemy 10 m beyond it, the player holds Tab: as a click on
		// the HUD's lock button does, the mech locks its target, the bot, and the lock view's double
		// marker shows; Tab again moves the lock to the next target, the further enemy, and once more
		// back to the bot, the nearest.
		[AppJob]
		public void TheTabKeyLocksTheTargetAndMovesTheLockToTheNextTarget()
		{
			Mech player = Spawned();
			Game.Team.Team enemies = Game.Team.TeamManager.GetTeamWithIndex(1 - Match.instance.team.index);
			Assert.True(RunUntil(() => enemies.Members.Count == 1), Log);
			var bot = (Mech)enemies.Members[0];
			Vector3 toBot = Vector3.Scale(bot.transform.position - player.transform.position, new Vector3(1, 0, 1));
			// Set up in the enemy team as a match sets up a mech.
			var further = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Mechs/" + Host.GameHost.MechType),
				bot.transform.position + toBot.normalized * 10 + Vector3.Cross(toBot, Vector3.up).normalized * 2, Quaternion.identity).GetComponent<Mech>();
			enemies.Add(further);
			further.Start();
			((Game.Camera.ThirdPersonCameraController)Game.Camera.CameraController.instance).yaw = Mathf.Atan2(toBot.x, toBot.z) * Mathf.Rad2Deg;
			var targets = (LockTargetController)Game.Common.Iface.FindIface<ITargetController>(player);
			// Once the mech has turned its aim to the camera's direction, its target is the bot.
			Assert.True(RunUntil(() => Vector3.Angle(targets.aimingController.currentDirection, toBot) < 1 && targets.target == (object)bot), Log);
			GameObject doubleMarker = UnityEngine.Object.FindObjectOfType<GameplayUI>().transform.Find("_hud/Target/Lock/_doubleMarker").gameObject;
			Assert.False(targets.isLocked || doubleMarker.activeSelf);

			try
			{
				foreach (Mech next in new[] { bot, further, bot })
				{
					WhileHeld(HeldKey(KeyCode.Tab), () => { });
					Assert.True(targets.isLocked && doubleMarker.activeSelf);
					Assert.Same(next, targets.target);
				}
			}
			finally
			{
				// The lock and the second enemy left off for the class's other jobs.
				targets.UnlockTarget();
				enemies.Remove(further);
				UnityEngine.Object.Destroy(further.gameObject);
			}
		}
	}
}
