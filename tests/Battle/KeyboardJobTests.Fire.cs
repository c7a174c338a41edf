using System;
using Game.Weapon;
using UnityEngine;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Battle
{
	public partial class KeyboardJobTests
	{
		// The mech's weapon of the slot (0 the gun, 1 the burst gun).
		private static ShootingWeapon SlotWeapon(Game.Actor.IActor mech, int slot)
		{
			return (ShootingWeapon)Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(mech)[slot].equipment.components[0];
		}

		// Whether the weapon's fire button shows it selected: its number bright, its badge lit.
		private static bool ShownSelected(ShootingWeapon weapon)
		{
			var (_, color, lit) = ShownNumber(WeaponButtonOf(weapon));
			Assert.Equal(lit ? Color.white : Color.gray, color);
			return lit;
		}

		private static Action<bool> HeldKey(KeyCode key)
		{
			return down => { if (down) Input.HoldKey(key); else Input.ReleaseKey(key); };
		}

		private static Action<bool> HeldMouseButton(int button)
		{
			return down => { if (down) Input.HoldMouseButton(button); else Input.ReleaseMouseButton(button); };
		}

		// The player holds the key or mouse button for a frame, in which the job runs, and lets it go.
		private static void WhileHeld(Action<bool> hold, Action job)
		{
			hold(true);
			try
			{
				AppJobs.Host.Step();
				job();
			}
			finally
			{
				hold(false);
				AppJobs.Host.Step();
			}
		}

		// The player holds the left mouse button, then right Shift: each fires the gun and the burst
		// gun while held, and its release stops them (the burst gun once its burst is out).
		[AppJob]
		public void TheLeftMouseButtonAndRightShiftFireEveryWeaponUntilReleased()
		{
			Mech player = Spawned();
			ShootingWeapon gun = SlotWeapon(player, 0), burst = SlotWeapon(player, 1);
			foreach (Action<bool> hold in new[] { HeldMouseButton(0), HeldKey(KeyCode.RightShift) })
			{
				Assert.True(RunUntil(() => gun.scheduledShotCount == 0 && burst.scheduledShotCount == 0), Log);
				WhileHeld(hold, () => Assert.True(gun.scheduledShotCount > 0 && burst.scheduledShotCount > 0, gun.scheduledShotCount + " " + burst.scheduledShotCount));
				Assert.Equal(0, gun.scheduledShotCount);
				Assert.True(RunUntil(() => burst.scheduledShotCount == 0), Log);
			}
		}

		// The player presses 2: once the key is let go the second button's number and badge dim, and left Shift
		// or the right mouse button held fires the gun but not the burst gun. Then 1 would leave
		// nothing selected, so the first stays selected. Pressing 2 again selects the burst gun back.
		[AppJob]
		public void KeyTwoDeselectsTheBurstGunSoLeftShiftAndTheRightButtonFireOnlyTheGun()
		{
			Mech player = Spawned();
			ShootingWeapon gun = SlotWeapon(player, 0), burst = SlotWeapon(player, 1);
			try
			{
				WhileHeld(HeldKey(KeyCode.Alpha2), () => Assert.True(ShownSelected(burst)));
				Assert.False(ShownSelected(burst));
				Assert.True(ShownSelected(gun));
				foreach (Action<bool> hold in new[] { HeldKey(KeyCode.LeftShift), HeldMouseButton(1) })
				{
					Assert.True(RunUntil(() => gun.scheduledShotCount == 0 && burst.scheduledShotCount == 0), Log);
					WhileHeld(hold, () => Assert.True(gun.scheduledShotCount > 0 && burst.scheduledShotCount == 0, gun.scheduledShotCount + " " + burst.scheduledShotCount));
					Assert.Equal(0, gun.scheduledShotCount);
				}

				WhileHeld(HeldKey(KeyCode.Alpha1), () => { });
				Assert.True(ShownSelected(gun));
			}
			finally
			{
				if (!ShownSelected(burst))
					WhileHeld(HeldKey(KeyCode.Alpha2), () => { });
			}
			Assert.True(ShownSelected(burst));
		}
	}
}
