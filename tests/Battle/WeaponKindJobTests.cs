using System;
using System.Collections.Generic;
using Game.Core;
using Game.Damage;
using Game.Match;
using Game.Weapon;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Battle
{
	// The weapon kinds, the energy shield and the mechs' damage parts, run as the program joins
	// them: the play button starts a bot match (MatchJobTests), the garage holds a walker carrying
	// each of the host's weapon kinds in its first slot (and a gun in its second) after the
	// match jobs' one, the player spawns it (AbilityJobTests) and fires it at the enemy bot through
	// the HUD's fire-all button.
	[Collection("Engine")]
	public class WeaponKindJobTests
	{
		private static readonly string[] Kinds = { "stream", "arc", "shocktrain", "swarm", "delayed", "magnum", "lock", "shield", "rocket" };

		private static void GarageReplies()
		{
			MatchJobTests.GarageReplies();
			string mechs = "";
			for (int i = 0; i < Kinds.Length; i++)
				mechs += MatchJobTests.GarageMech(i + 1, Kinds[i], MatchJobTests.Slot(0, Kinds[i]) + MatchJobTests.Slot(1, "gun"));
			AbilityJobTests.Garage(garage => garage.Replace("</MechMessage></mechs>", "</MechMessage>" + mechs + "</mechs>")
				.Replace("<hangarSlotsCount>" + GameHost.HangarSlots + "<", "<hangarSlotsCount>" + (1 + Kinds.Length) + "<"));
		}

		// The player's mech of the garage slot (1 and on: the kinds'), spawned in a match with the
		// seconds given still to run and turned to the enemy bot (as a drag on the look pad turns
		// the camera), with the bot and the weapon of its first slot (if a weapon).
		private static (Mech player, Mech bot, ShootingWeapon weapon) Aimed(int slot, float seconds = 3)
		{
			AppJobs.BootMenu(GarageReplies);
			Mech player = AbilityJobTests.Spawned(slot, seconds);
			Game.Team.Team enemies = Game.Team.TeamManager.GetTeamWithIndex(1 - Match.instance.team.index);
			Assert.True(RunUntil(() => enemies.Members.Count == 1), Log);
			var bot = (Mech)enemies.Members[0];
			Vector3 toBot = bot.transform.position - player.transform.position;
			((Game.Camera.ThirdPersonCameraController)Game.Camera.CameraController.instance).yaw = Mathf.Atan2(toBot.x, toBot.z) * Mathf.Rad2Deg;
			var weapon = Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(player)[0].equipment.components[0] as ShootingWeapon;
			return (player, bot, weapon);
		}

		private static (Mech player, Mech bot, ShootingWeapon weapon) Aimed(string kind)
		{
			return Aimed(Array.IndexOf(Kinds, kind) + 1);
		}

		// The damage the bot takes from the weapon while the player holds the HUD's fire-all button
		// (or leaves it), until the hits given have come: each hit takes what the weapon's class
		// computes for it when it lands.
		private static void Hits(Mech bot, IWeapon weapon, int count, Func<HitDamageInfo, float> computed, bool press = true)
		{
			var hits = new List<(float Taken, float Computed)>();
			Action<IDamageController, DamageInfo> hit = (damage, info) =>
			{
				if (info != null && info.causer == (object)weapon)
					hits.Add((info.damage, computed((HitDamageInfo)info)));
			};
			MatchJobTests.Damage(bot).HPChangedEvent += hit;
			GameObject fire = UnityEngine.Object.FindObjectOfType<WeaponLookPad>().transform.Find("_fireAllBtn").gameObject;
			PointerEventData pointer = press ? EventSystem.PointerDown(fire) : null;
			Assert.True(RunUntil(() => hits.Count >= count), Log);
			if (press)
				EventSystem.PointerUp(pointer, fire);
			MatchJobTests.Damage(bot).HPChangedEvent -= hit;
			foreach (var (taken, expected) in hits)
				Assert.Equal(expected, taken, 3);
		}

		// The HUD's weapon button of the weapon alone.
		private static Game.UI.WeaponButton Button(IShootingWeapon weapon)
		{
			return Array.Find(UnityEngine.Object.FindObjectsOfType<Game.UI.WeaponButton>(), button => button.count == 1 && button[0] == weapon);
		}

		// How far from the weapon's last shot a hit landed.
		private static float Distance(ShootingWeapon weapon, HitDamageInfo hit)
		{
			Vector3 position, direction;
			weapon.GetLastShotMetrics(out position, out direction);
			return Vector3.Distance(position, hit.point);
		}

		// A beam's share of its damage a shot interval gives at the hit's distance.
		private static float Beam(ShootingWeapon weapon, float energyRange, HitDamageInfo hit)
		{
			return weapon.shotInterval * (energyRange - Distance(weapon, hit)) / energyRange;
		}

		[AppJob]
		public void TheProtonStreamsDamageFallsWithTheHitsDistance()
		{
			var (player, bot, stream) = Aimed("stream");
			Hits(bot, stream, 2, hit => stream.Damage * Beam(stream, ((ProtonStreamWeapon)stream).energyMaxRange, hit));
		}

		[AppJob]
		public void TheEnergyArcsDamageFallsWithItsTargetsDistanceAndTheHits()
		{
			var (player, bot, arc) = Aimed("arc");
			// Its damage mod: the full damage at the arc's mech, half 50 m away.
			Hits(bot, arc, 2, hit => arc.Damage * (1 - 0.5f * Vector3.Distance(player.position, bot.position) / 50) * Beam(arc, ((EnergyArc)arc).energyMaxRange, hit));
		}

		[AppJob]
		public void TheShocktrainChargesUpAndFiresItsChargeAsOneHit()
		{
			var (player, bot, shocktrain) = Aimed("shocktrain");
			var charge = (IChargeWeapon)shocktrain;
			// Its button's bar shows its charge of its ammo.
			var bar = Button(shocktrain).GetComponentInChildren<Game.UI.ImageFloatValueRange>();
			Assert.True(RunUntil(() => charge.chargeValue == charge.maxCharge && bar.fillAmount == charge.maxCharge / shocktrain.ammoCapacity), Log);
			Hits(bot, shocktrain, 1, hit => shocktrain.Damage * charge.maxCharge);
			Assert.Equal(charge.maxCharge, shocktrain.shotCounter);
		}

		// Every rocket of each shot at the bot lands on it, those of both tubes.
		[AppJob]
		public void TheSwarmsRocketsBlastTheBotFromEachTubeInTurn()
		{
			var (player, bot, swarm) = Aimed(Array.IndexOf(Kinds, "swarm") + 1, 8);
			// Where each shot left, across the launcher, and the shots at the bot.
			var shots = new List<double>();
			int atBot = 0, landed = 0;
			swarm.DidShotEvent += weapon =>
			{
				Vector3 position, direction;
				weapon.GetLastShotMetrics(out position, out direction);
				shots.Add(Math.Round(swarm.transform.parent.InverseTransformPoint(position).x, 3));
				atBot += Game.Common.Iface.FindIface<ITargetController>(player).target == (object)bot ? 1 : 0;
			};
			MatchJobTests.Damage(bot).HPChangedEvent += (damage, info) => landed += info != null && info.causer == (object)swarm ? 1 : 0;
			Hits(bot, swarm, 4, hit => swarm.Damage);
			Assert.Equal(new[] { 0.5, -0.5 }, shots.GetRange(0, 2));
			Assert.True(RunUntil(() => landed == 2 * atBot), landed + " of " + 2 * atBot);
		}

		// The rocket launcher's rockets fly to the bot and hit it; the bot's own rockets reach the
		// player's mech, which stands in their way to the player's team, halfway to the bot.
		[AppJob]
		public void TheRocketLaunchersRocketsHitTheBotAndTheBotsRocketsReachThePlayer()
		{
			var (player, bot, launcher) = Aimed("rocket");
			player.transform.position = (player.transform.position + bot.transform.position) / 2;
			var rockets = Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(bot)[1].equipment.components[0];
			bool reached = false;
			MatchJobTests.Damage(player).HPChangedEvent += (damage, info) => reached |= info != null && info.causer == (object)rockets;
			Hits(bot, launcher, 2, hit => launcher.Damage);
			Assert.True(RunUntil(() => reached), Log);
		}

		[AppJob]
		public void TheDelayedLaunchersRocketsLeaveTheirDelayAfterItsShotStarts()
		{
			var (player, bot, launcher) = Aimed("delayed");
			float started = 0, shot = 0;
			((DelayedRocketLauncher)launcher).StartShotingEvent += weapon => started = started == 0 ? Time.time : started;
			launcher.DidShotEvent += weapon => shot = shot == 0 ? Time.time : shot;
			Hits(bot, launcher, 2, hit => launcher.Damage);
			Assert.InRange(shot - started, 0.5f, 0.55f);
		}

		[AppJob]
		public void TheMagnumsDamageFallsFromTwiceItsOwnWithTheHitsDistance()
		{
			var (player, bot, magnum) = Aimed("magnum");
			// Its two shots spent, it reloads: its button shows the seconds the reload has left, then none.
			var countdown = Button(magnum).GetComponentInChildren<Game.UI.TextFloatValue>();
			var shown = new List<(string Text, float Left)>();
			magnum.ReloadingEvent += (reloading, was, by, weapon) => shown.Add((countdown.text, magnum.reloadingEndTime - Time.time));
			Hits(bot, magnum, 2, hit => magnum.Damage * (1 + Mathf.Exp(-Distance(magnum, hit) / 10)));
			Assert.True(RunUntil(() => !magnum.isReloading), Log);
			Assert.Equal(shown[0].Left.ToString("0.00"), shown[0].Text);
			Assert.Equal("0.00", countdown.text);
		}

		// Nobody presses: the locking gun fires by itself once its mech has locked the bot.
		[AppJob]
		public void TheLockingGunFiresByItselfOnceItsTargetIsLocked()
		{
			var (player, bot, gun) = Aimed("lock");
			var locking = Game.Common.Iface.FindIface<ITargetLocking>(player);
			var states = new List<TargetLockState>();
			gun.DidShotEvent += weapon => states.Add(locking.targetLockState);
			Hits(bot, gun, 3, hit => gun.Damage, false);
			Assert.All(states, state => Assert.Equal(TargetLockState.Locked, state));
		}

		// The player leaves the running match, and the menu is back with the garage loaded again.
		private static void Leave()
		{
			var garage = Player.serverCustomParamsData;
			if (Match.instance != null)
				((Match)Match.instance).LeaveMatch(GameHost.MenuScene, -1, LeaveMatchReason.leave_gameplayui);
			else
				garage = null;
			Assert.True(RunUntil(() => Match.instance == null && MenuContext.MatchmakingController != null && Player.serverCustomParamsData != garage, 600), Log);
		}

		// The bot shoots the nearest enemy from the match's start: in a new match the player picks
		// the shield generator's mech before the start, and the mech spawns at the start. Its
		// shield takes the bot's hits, not the mech, until it breaks at none (and it does not build
		// up again); then the mech takes them.
		[AppJob]
		public void TheEnergyShieldTakesTheBotsHitsBeforeTheMechAndBreaksAtNone()
		{
			AppJobs.BootMenu(GarageReplies);
			Leave();
			MatchJobTests.StartedBotMatch();
			Assert.True(RunUntil(() => MatchContext.SpawnService != null), Log);
			MatchContext.SpawnService.SlotSelected(Array.IndexOf(Kinds, "shield") + 1);
			Assert.True(RunUntil(() => Game.Actor.PlayerActor.instance is Mech), Log);
			var player = (Mech)Game.Actor.PlayerActor.instance;
			EnergyShieldSystem shield = Game.Common.Iface.FindIface<IEnergyShieldOwner>(player).GetShieldSystem("EnergyShield");
			IDamageController damage = MatchJobTests.Damage(player);
			var shieldHp = new List<float>();
			shield.ShieldStateChanged += system => shieldHp.Add(system.Hp);
			Assert.True(shield.IsShieldActive);
			Assert.Equal(5, shield.Hp);

			Assert.True(RunUntil(() => !shield.IsShieldActive, 600), Log);
			Assert.Equal(new float[] { 4, 3, 2, 1, 0 }, shieldHp);
			Assert.Equal(damage.maxHP, damage.hp);
			Assert.True(RunUntil(() => damage.hp < damage.maxHP), Log);
			Assert.False(shield.IsShieldActive);
		}

		// In a new match, a hit of the bot's gun takes the last hit points of the player's shield
		// generator: it leaves its slot and is destroyed, its shield gone with it, and the mech
		// takes nothing.
		[AppJob]
		public void ADestroyedShieldGeneratorLeavesItsSlotAndItsShieldGoes()
		{
			AppJobs.BootMenu(GarageReplies);
			Leave();
			var (player, bot, none) = Aimed("shield");
			var slot = Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(player)[0];
			var generator = (Component)slot.equipment;
			EnergyShieldSystem shield = Game.Common.Iface.FindIface<IEnergyShieldOwner>(player).GetShieldSystem("EnergyShield");
			IDamageController part = generator.GetComponent<IDamageController>();
			var gun = Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(bot)[0].equipment.components[0];
			Assert.True(shield.IsShieldActive);
			part.AffectHp(new DamageInfo(part.hp, gun, 0));

			Assert.True(RunUntil(() => generator == null), Log);
			Assert.Null(slot.equipment);
			Assert.False(shield.IsShieldActive);
			Assert.Equal(0, shield.MaxHp);
			Assert.Equal(MatchJobTests.Damage(player).maxHP, MatchJobTests.Damage(player).hp);
		}

		// The player's gun takes the bot just below its crit health: its certain crit destroys the
		// equipment of its crit slot, which leaves the slot. The bot's gun does the same to the
		// player's mech, whose crit shows its notice in the HUD.
		[AppJob]
		public void ACriticalHitDestroysTheEquipmentOfItsCritSlotAndThePlayersShowsItsNotice()
		{
			var (player, bot, gun) = Aimed(0);
			var crits = new List<int>();
			bot.GetComponent<MechCritDamageController>().CritEventExecutedEvent += (damage, index, attacker) => crits.Add(index);
			var slot = Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(bot)[GameHost.CritSlot];
			var equipment = (Component)slot.equipment;
			IDamageController health = MatchJobTests.Damage(bot);
			health.AffectHp(new DamageInfo(health.hp - health.maxHP * GameHost.CritHealth + 0.5f, gun, 0));

			Assert.Equal(new[] { 0 }, crits);
			Assert.Null(slot.equipment);
			Assert.True(RunUntil(() => equipment == null), Log);

			var notices = UnityEngine.Object.FindObjectOfType<NotificationPanel>();
			int shown = notices.GetComponentsInChildren<NotificationBlock>().Length;
			var botGun = (Component)Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(bot)[0].equipment.components[0];
			health = MatchJobTests.Damage(player);
			health.AffectHp(new DamageInfo(health.hp - health.maxHP * GameHost.CritHealth + 0.5f, botGun, 0));
			Assert.Equal(shown + 1, notices.GetComponentsInChildren<NotificationBlock>().Length);
		}

		// In a new match, the player's gun destroys the bot: the destruction manager hides it at
		// once and destroys it a second later. The player leaves the match without an enemy.
		[AppJob]
		public void ADestroyedBotIsHiddenAndThenDestroyed()
		{
			AppJobs.BootMenu(GarageReplies);
			Leave();
			var (player, bot, gun) = Aimed(0);
			IDamageController health = MatchJobTests.Damage(bot);
			health.AffectHp(new DamageInfo(health.hp, gun, 0));

			Assert.True(RunUntil(() => !bot.gameObject.activeSelf, 2), Log);
			float hidden = Time.time;
			Assert.True(RunUntil(() => bot == null), Log);
			Assert.InRange(Time.time - hidden, 1, 1.2f);
			Leave();
		}
	}

	[Collection("Engine")]
	public class WeaponKindJobProcessTests
	{
		[Fact]
		public void TheWeaponKindJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(WeaponKindJobTests));
		}
	}
}
