using System.Linq;
using Game.Abilities;
using Game.Common;
using Game.Damage;
using Game.Match;
using Host;
using UnityEngine;
using Xunit;
using static Tests.AppJobs;
using static Tests.Battle.AbilityJobTests;

namespace Tests.Battle
{
	// The mechs' configuration and the components through which abilities act, run as the program
	// joins them: the ability jobs' garage (AbilityJobTests), where the medic carries the medkit in
	// its first slot (the second is the one a critical hit takes); the player spawns a mech from it and presses its ability's control.
	[Collection("Engine")]
	public class AbilityComponentJobTests
	{
		private static void Replies()
		{
			GarageReplies();
			string medic = "<itemId>medic</itemId><level>1</level><rank>1</rank><presetIndex>0</presetIndex><slots>";
			Garage(garage => garage.Replace(medic + MatchJobTests.Slot(0, "gun"), medic + MatchJobTests.Slot(0, "medkit")));
			// The online match jobs' hangar (OnlineMatchJobTests), whose game server gives the player
			// the shield's mech.
			ReplyHangar("matchmaking/join", new BattleMechs.Client.Api.V1.Matchmaking2.JoinMatchmakingResponse { MillisTillEstimatedMatchingFinish = 1000 });
			ReplyHangar("matchmaking/leave", "");
			ReplyHangar("room/join", new BattleMechs.Client.Game.PlayerGameInfo
			{
				MechsPresets = new System.Collections.Generic.List<BattleMechs.Client.Message.Preset>
				{
					new BattleMechs.Client.Message.Preset
					{
						Mechs = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.PresetMech>
						{
							new BattleMechs.Client.Message.PresetMech { Id = "shield", ItemId = "shield", Level = 1, Rank = 1, PresetIndex = 0, SlotNumber = 0, IsAlive = true,
								Equip = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.PresetMechEquip> { new BattleMechs.Client.Message.PresetMechEquip { ItemId = "gun", Level = 1, Rank = 1 } } },
						},
					},
				},
			});
		}

		// The customizable ability of the player's mech of the type, spawned in a match with at
		// least the seconds given still to run, once its control is in the HUD.
		private static NetworkAbilityCustomizable Customizable(string type, float seconds)
		{
			BootMenu(Replies);
			return Spawned<NetworkAbilityCustomizable>(type, seconds);
		}

		private static Rigidbody Body(Ability ability)
		{
			return ability.actor.root.GetComponent<Rigidbody>();
		}

		// The ability's control shows the panel of its state, the one the player presses.
		private static void ShowsItsState(NetworkAbilityCustomizable ability)
		{
			Assert.Equal(ability.CurrentState.Id, Control().name);
		}

		// The factory makes the player's mech through its type's configurator, which stays in it
		// and has given it its id and values.
		[AppJob]
		public void TheMechIsMadeThroughItsConfiguratorWhichGivesItItsValues()
		{
			BootMenu(Replies);
			Mech mech = Spawned(0, 1);
			var configurator = mech.GetComponentInChildren<Game.MechConfigurator>();
			Assert.Equal(GameHost.MechType + "#1#1", configurator.id);
			Assert.Equal(configurator.id, mech.id);
			Assert.Equal(5, mech.averageSpeed);
		}

		// A part the configurator and the mech's prefab both hold.
		private class Part : MonoBehaviour
		{
		}

		// The configurator's own parts replace the prefab's of their types, also those after a
		// type it leaves on the prefab (a shield source).
		[AppJob]
		public void TheConfiguratorsPartsReplaceThePrefabsPastAShieldSource()
		{
			BootMenu(Replies);
			GameObject config = Resources.Load<GameObject>("Mechs/Configs/" + GameHost.MechType);
			config.AddComponent<Game.Weapon.EnergyShieldSource>();
			config.AddComponent<Part>();
			Resources.Load<GameObject>("Mechs/" + GameHost.MechType).AddComponent<Part>();
			Mech mech = Spawned(0, 1);
			AppJobs.Host.Step();
			Assert.Null(mech.GetComponent<Part>());
			Assert.NotNull(mech.GetComponentInChildren<Game.MechConfigurator>().GetComponent<Part>());
		}

		// The jump's force pushes the mech up and off the ground; a click in the air stops its rise,
		// and once it lands and its cooldown ends it is ready again; its control shows each state.
		[AppJob]
		public void TheJumpsForcePushesTheMechUpAndAClickInTheAirStopsItsRise()
		{
			var jump = Customizable("leaper", 4);
			var dynamics = Iface.FindIface<MechDynamics>(jump.actor);
			Press();
			Assert.Equal("Jump", jump.CurrentState.Id);
			ShowsItsState(jump);
			Assert.Equal(10, Body(jump).velocity.y);
			Assert.True(RunUntil(() => !dynamics.isGrounded), Log);
			Press();
			Assert.Equal("Hover", jump.CurrentState.Id);
			ShowsItsState(jump);
			Assert.Equal(0, Body(jump).velocity.y);
			Assert.True(RunUntil(() => jump.CurrentState.Id == "Cooldown" && dynamics.isGrounded), Log);
			ShowsItsState(jump);
			Assert.True(RunUntil(() => jump.CurrentState.Id == "Ready"), Log);
		}

		// The heal restores the medkit's damage to each ally in its sphere, the player's mech and
		// its team's bot, and to the mech itself again every half second, its emitter unfolded
		// (and its control's panel of the heal shown) while it lasts; the mech's destruction heals
		// the allies around once more.
		[AppJob]
		public void TheHealRestoresHealthToTheAlliesInItsSphere()
		{
			var heal = Customizable("medic", 3);
			var mech = (Mech)heal.actor;
			var ally = mech.Team.Members.First(member => member != mech);
			var hurt = new[] { Iface.FindIface<IDamageController>(mech), Iface.FindIface<IDamageController>(ally) };
			foreach (var damage in hurt)
				damage.AffectHp(new DamageInfo(80, null, 0));
			float[] before = hurt.Select(damage => damage.hp).ToArray();
			var emitter = Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(mech)[0].equipment.root.Find("Emitter").gameObject;
			Press();
			Assert.Equal(new[] { before[0] + 40, before[1] + 20 }, hurt.Select(damage => damage.hp));
			Assert.True(emitter.activeSelf);
			ShowsItsState(heal);
			// Half a second later it heals itself again (less the points the enemy bot's shots take).
			Assert.True(RunUntil(() => hurt[0].hp > before[0] + 50), Log);
			Assert.True(RunUntil(() => heal.CurrentState.Id == "Cooldown"), Log);
			Assert.False(emitter.activeSelf);
			float allyHp = hurt[1].hp;
			hurt[0].AffectHp(new DamageInfo(1000, null, 0));
			Assert.Equal(allyHp + 20, hurt[1].hp);
		}

		// The jammer hides the mech under its status effect, its cloak shown to its own team, its
		// body still shown to its own player; a click on its control's panel of the stealth ends it.
		[AppJob]
		public void TheJammerHidesTheMechUntilAClickEndsIt()
		{
			var jammer = Customizable("stalker", 3);
			var actor = (Game.ActorTools.BaseCombatActor)jammer.actor;
			var effects = Iface.FindIface<Game.StatusEffects.IStatusEffectManager>(actor);
			GameObject cloak = jammer.transform.Find("Cloak").gameObject;
			Press();
			Assert.True(actor.stealth);
			Assert.True(effects.IsActive(Game.StatusEffects.StatusEffectsEnum.Jammer));
			Assert.True(cloak.activeSelf);
			Assert.True(jammer.transform.Find("Body").gameObject.activeSelf);
			ShowsItsState(jammer);
			Press();
			Assert.Equal("Cooldown", jammer.CurrentState.Id);
			ShowsItsState(jammer);
			Assert.False(actor.stealth);
			Assert.False(effects.IsActive(Game.StatusEffects.StatusEffectsEnum.Jammer));
			Assert.False(cloak.activeSelf);
			Assert.True(RunUntil(() => jammer.CurrentState.Id == "Ready"), Log);
		}

		// The swap locks the weapon of slot 1 while the one of slot 0 shoots; a click swaps them, the
		// one that comes up reloading (its control showing the swapped state), and a while later
		// they swap back.
		[AppJob]
		public void TheSwapSwapsTheWeaponGroupsAndSwapsBackAWhileLater()
		{
			var swap = Customizable("switcher", 4);
			var slots = Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(swap.actor);
			System.Func<int, Game.Weapon.ShootingWeapon> weapon = slot => (Game.Weapon.ShootingWeapon)slots[slot].equipment.components[0];
			System.Func<int, int> locks = slot => weapon(slot).shootingLockCount;
			Assert.True(RunUntil(() => locks(0) == 0 && locks(1) == 1), Log);
			Press();
			Assert.True(weapon(1).isReloading);
			ShowsItsState(swap);
			Assert.True(RunUntil(() => locks(0) == 1 && locks(1) == 0), Log);
			Assert.True(RunUntil(() => swap.CurrentState.Id == "Group0" && locks(0) == 0 && locks(1) == 1), Log);
		}

		// The rush pushes the mech on where it moves, heavier, hitting harder and aiming lower, on
		// one of its two charges, which its control counts; the charges come back only once both
		// are used.
		[AppJob]
		public void TheRushPushesTheMechOnWhereItMovesOnItsCharges()
		{
			var rush = Customizable("rusher", 5);
			var mech = (Mech)rush.actor;
			var motion = Iface.FindIface<Game.Actor.IMotion>(mech);
			UnityEngine.UI.Text charges = Control().transform.parent.GetComponentInChildren<GameUI.Tools.ValueViewDelegates.TextIntValueViewDelegate>().transform.Find("_text").GetComponent<UnityEngine.UI.Text>();
			Assert.Equal("2", charges.text);
			Input.HoldAxis("Vertical", 1);
			try
			{
				Assert.True(RunUntil(() => motion.isMoving), Log);
				Press();
				Assert.Equal(1, rush.ChargeContainer.Charges);
				Assert.Equal("1", charges.text);
				ShowsItsState(rush);
				Assert.False(rush.ChargeContainer.Regenerating);
				Assert.True(RunUntil(() => Vector3.Dot(Body(rush).velocity, motion.moveDirection) > 1), Log);
				Assert.Equal(3, Body(rush).mass);
				Assert.Equal(1.5f, Iface.FindIface<Game.Actor.Stats.IActorStats>(mech).OutgoingDamageMod);
				Assert.Equal(1.5f, mech.aimPointHeight);
			}
			finally
			{
				Input.HoldAxis("Vertical", 0);
			}
			Assert.True(RunUntil(() => rush.CurrentState.Id == "Ready"), Log);
			Assert.Equal(1, Body(rush).mass);
			Press();
			Assert.Equal(0, rush.ChargeContainer.Charges);
			Assert.Equal("0", charges.text);
			Assert.True(rush.ChargeContainer.Regenerating);
			Assert.True(RunUntil(() => rush.CurrentState.Id == "Ready" && rush.ChargeContainer.Charges == 1), Log);
		}

		// The siege's mutator makes the mech half as tough again while the siege is on.
		[AppJob]
		public void TheSiegesMutatorRaisesTheMechsHitPoints()
		{
			BootMenu(Replies);
			var siege = Spawned<BastionSiegeAbility>("bastion", 2);
			var damage = Iface.FindIface<IDamageController>(siege.actor);
			Press();
			Assert.True(RunUntil(() => damage.maxHP == 150), Log);
		}

		// The game server's relay of the RPCs a view's owner sends to the other clients' copy of it.
		private class Relay : MonoBehaviour
		{
			public PhotonView to;

			[RPC]
			private void RemoteExecuteActorEvent(int index, byte[] args, int version, int activateTime)
			{
				to.RPC("RemoteExecuteActorEvent", PhotonTargets.All, index, args, version, activateTime);
			}
		}

		// In an online match, the player turns the shield on past the middle of a second of the
		// server's clock: another client's copy of the mech, which the server's relay of the change
		// reaches at once, has its shield on for as long as the player's.
		[AppJob]
		public void AnotherClientsCopyOfTheShieldStaysOnAsLongAsThePlayers()
		{
			BootMenu(Replies);
			HudJobTests.LeftBotMatch();
			int bots = PlayerPrefs.GetInt("EnableBots");
			PlayerPrefs.SetInt("EnableBots", 0);
			try
			{
				KOHMatch match = OnlineMatchJobTests.ConnectedMatch<KOHMatch>();
				try
				{
					Assert.True(RunUntil(() => Game.Actor.PlayerActor.instance is Mech && Control() != null), Log);
					var player = (Mech)Game.Actor.PlayerActor.instance;
					var shield = player.GetComponent<NetworkAbilityCustomizable>();
					GameObject control = Control();
					var copy = Object.Instantiate(Resources.Load<GameObject>("Mechs/shield"), new Vector3(0, 0, 20), Quaternion.identity).GetComponent<Mech>();
					copy.GetComponent<PhotonView>().viewID = 2 * PhotonNetwork.MAX_VIEW_IDS + 1;
					Game.Team.TeamManager.GetTeamWithIndex(1 - match.team.index).Add(copy);
					copy.Start();
					var copyShield = copy.GetComponent<NetworkAbilityCustomizable>();
					player.gameObject.AddComponent<Relay>().to = copy.GetComponent<PhotonView>();
					Assert.True(RunUntil(() => copyShield.CurrentState != null && PhotonNetwork.time % 1 > 0.5 && PhotonNetwork.time % 1 < 0.8), Log);

					Assert.True(UnityEngine.EventSystems.EventSystem.Click(control));

					var on = (Game.Abilities.States.AbilityStateWithDuration)shield.CurrentState;
					var copyOn = copyShield.CurrentState as Game.Abilities.States.AbilityStateWithDuration;
					Assert.Equal("Shield", copyOn?.Id);
					Assert.InRange(copyOn.TimeRemaining, on.TimeRemaining - 0.05f, on.TimeRemaining + 0.05f);
				}
				finally
				{
					OnlineMatchJobTests.Finish();
				}
			}
			finally
			{
				System.IO.File.Delete(System.IO.Path.Combine(AppJobs.Replies, "matchmaking", "join.event." + (int)BattleMechs.Client.Api.V1.NotificationType.GameRoomCreated + ".bin"));
				PlayerPrefs.SetInt("EnableBots", bots);
			}
		}
	}

	[Collection("Engine")]
	public class AbilityComponentJobProcessTests
	{
		[Fact]
		public void TheAbilityComponentJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(AbilityComponentJobTests));
		}
	}
}
