using System;
using System.IO;
using System.Linq;
using BattleMechs.Client.Game;
using Game.Core;
using Game.Damage;
using Game.Match;
using Game.UI;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Battle
{
	// The battle HUD's parts over and about the mechs, run as the program joins them: the play
	// button starts a bot match (MatchJobTests), the player's mech spawns, and the HUD of the
	// battle UI follows it, its target and the enemy bot.
	[Collection("Engine")]
	public class HudJobTests
	{
		// The match jobs' garage, with the host's mech of charges in its second slot and the medic
		// with its medkit in a third, whose HUD settings have the player's target lock on, and the
		// online match jobs' replies, whose game server gives the player two resurrection tokens
		// in a match where a resurrection costs one.
		private static void Replies()
		{
			OnlineMatchJobTests.Replies();
			PlayerGameInfo info;
			using (var stream = File.OpenRead(Path.Combine(AppJobs.Replies, "room", "join.bin")))
				info = ProtoBuf.Serializer.Deserialize<PlayerGameInfo>(stream);
			info.CurrentResurrectionTokens = 2;
			info.ResurrectionConfig = new ResurrectionConfig { ResurrectionProgression = new System.Collections.Generic.List<ResurrectionProgressionStep> { new ResurrectionProgressionStep { PriceInToken = 1 } } };
			ReplyHangar("room/join", info);
			MatchJobTests.GarageReplies();
			foreach (string file in new[] { "garagewithtypes2.xml", "garage2.xml" })
				File.WriteAllText(Path.Combine(AppJobs.Replies, file), File.ReadAllText(Path.Combine(AppJobs.Replies, file)).Replace("<BooleanConfig />", LockOnTarget)
					.Replace("</MechMessage></mechs>", "</MechMessage>" + MatchJobTests.GarageMech(1, GameHost.ChargesMech, MatchJobTests.Slot(0, "gun"), GameHost.ChargesMech)
						+ MatchJobTests.GarageMech(2, Medic, MatchJobTests.Slot(0, "medkit"), Medic) + "</mechs>")
					.Replace("<hangarSlotsCount>" + GameHost.HangarSlots + "<", "<hangarSlotsCount>3<"));
		}

		private const string Medic = "medic";

		// The HUD settings with the player's target lock on.
		internal const string LockOnTarget = "<BooleanConfig><HUDMessageParamBoolean><Editable>true</Editable><Name>lockOnTarget</Name><Value>true</Value></HUDMessageParamBoolean></BooleanConfig>";

		// Back in the menu, a running bot match left as the player leaves it.
		internal static void LeftBotMatch()
		{
			AppJobs.BootMenu(Replies);
			if (Match.instance is KOHBotMatch)
			{
				MatchMakingController menu = MenuContext.MatchmakingController;
				((KOHBotMatch)Match.instance).LeaveMatch(GameHost.MenuScene, -1, LeaveMatchReason.leave_gameplayui);
				Assert.True(RunUntil(() => Match.instance == null && MenuContext.MatchmakingController != menu, 600), Log);
			}
		}

		// A running bot match with at least the seconds given to run, the player's mech (of the
		// slot given, else the first slot's, picked on the spawn panel where there is none) and the
		// enemy bot, the camera turned to the bot as a drag on the look pad turns it.
		private static (Mech player, Mech bot) Fight(float seconds, int slot = -1)
		{
			AppJobs.BootMenu(Replies);
			KOHBotMatch match = MatchJobTests.StartedBotMatch(seconds);
			Assert.True(RunUntil(() => match.matchState == MatchState.InProgress), Log);
			if (slot >= 0)
				AbilityJobTests.Spawned(slot, 0);
			else if (Game.Actor.PlayerActor.instance == null)
				MatchJobTests.PickedOnTheSpawnPanel(0);
			Game.Team.Team enemies = Game.Team.TeamManager.GetTeamWithIndex(1 - match.team.index);
			Assert.True(RunUntil(() => enemies.Members.Count == 1), Log);
			var player = (Mech)Game.Actor.PlayerActor.instance;
			var bot = (Mech)enemies.Members[0];
			Vector3 toBot = bot.transform.position - player.transform.position;
			((Game.Camera.ThirdPersonCameraController)Game.Camera.CameraController.instance).yaw = Mathf.Atan2(toBot.x, toBot.z) * Mathf.Rad2Deg;
			return (player, bot);
		}

		private static IDamageController Damage(Mech mech)
		{
			return Game.Common.Iface.FindIface<IDamageController>(mech);
		}

		// The HUD's part at the path.
		private static Transform Hud(string path)
		{
			return UnityEngine.Object.FindObjectOfType<GameplayUI>().transform.Find("_hud/" + path);
		}

		// The fill of the bar of a health or shield bar's view.
		private static float Fill(Transform bar)
		{
			return bar.GetComponentInChildren<ImageFloatValueRange>(true).fillAmount;
		}

		// The player holds the HUD's fire-all button until the gun has hit the bot.
		private static void Hit(Mech player, Mech bot)
		{
			var gun = Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(player)[0].equipment.components[0];
			bool hit = false;
			Damage(bot).HPChangedEvent += (damage, info) => hit |= info != null && info.causer == gun;
			GameObject fire = UnityEngine.Object.FindObjectOfType<WeaponLookPad>().transform.Find("_fireAllBtn").gameObject;
			var press = UnityEngine.EventSystems.EventSystem.PointerDown(fire);
			Assert.True(RunUntil(() => hit), Log);
			UnityEngine.EventSystems.EventSystem.PointerUp(press, fire);
		}

		// The HUD's marker manager puts a marker over the bot with its name; with the player's
		// setting on, its health bar shows the bot's health, which falls as the player's gun hits
		// it, while the crosshair shows the hit.
		[AppJob]
		public void AnEnemyMechShowsItsMarkerWithItsNameAndAHealthBarThatFallsWhenItIsHit()
		{
			var (player, bot) = Fight(5);
			ApplicationContext.GameSettingsManager.ActorMarkerHealthBarSettings.ShowSetting = ActorMarkerHealthBarSettings.ShowSettings.On;
			Func<ActorMarker> marker = () => UnityEngine.Object.FindObjectsOfType<ActorMarker>().SingleOrDefault(m => m.actor == (object)bot);
			Assert.True(RunUntil(() => marker() != null && marker().State == ActorMarker.MarkerState.OnScreen), Log);

			Assert.Equal(bot.name, marker().transform.Find("_name/_text").GetComponent<Text>().text);
			Transform bar = marker().transform.Find("HealthBar");
			Assert.Equal(Damage(bot).hp / Damage(bot).maxHP, Fill(bar), 3);
			float before = Fill(bar);
			Hit(player, bot);
			AppJobs.Host.Step();
			Assert.True(Hud("Target/Crosshair/_hitIndicator").gameObject.activeSelf);
			Assert.True(Fill(bar) < before);
			Assert.Equal(Damage(bot).hp / Damage(bot).maxHP, Fill(bar), 3);
		}

		// In a new match, the walker with its guns shows neither the player's healer indicator nor,
		// by the default setting (shown to a healer), the bot's health on its marker; the medic
		// carrying its medkit shows both.
		[AppJob]
		public void TheMedicWithItsMedkitShowsTheHealerIndicatorAndTheEnemysHealthBarAndTheWalkerDoesNot()
		{
			LeftBotMatch();
			foreach (var (slot, healer) in new[] { (0, false), (2, true) })
			{
				var (_, bot) = Fight(3, slot);
				ApplicationContext.GameSettingsManager.ActorMarkerHealthBarSettings.ShowSetting = ActorMarkerHealthBarSettings.ShowSettings.OnHealer;
				GameObject indicator = Hud("Healer").GetComponentInChildren<GameUI.Tools.BoolViewDelegates.GameObjectBoolViewDelegate>(true).gameObject;
				Func<ActorMarker> marker = () => UnityEngine.Object.FindObjectsOfType<ActorMarker>().SingleOrDefault(m => m.actor == (object)bot);
				Assert.True(RunUntil(() => marker() != null && marker().State == ActorMarker.MarkerState.OnScreen), Log);
				Assert.Equal(healer, indicator.activeSelf);
				Assert.Equal(healer ? Damage(bot).hp / Damage(bot).maxHP : 0, Fill(marker().transform.Find("HealthBar")), 3);
			}
		}

		// Aimed at the bot, the player's mech targets it and, a second later, locks it; the HUD's
		// target marker, locked marker and lock limits show, with its name, distance and health
		// bar; the lock button locks the target for the player to cycle on. Once the player turns
		// the camera away, the target off the screen, the marker's and the crosshair's parts hide,
		// and once the mech has turned and lost it, the target's health bar.
		[AppJob]
		public void AimingAtAnEnemyLocksItAndTheTargetMarkerNameDistanceAndBarShowIt()
		{
			var (player, bot) = Fight(5);
			var locking = Game.Common.Iface.FindIface<Game.Weapon.ITargetLocking>(player);
			Assert.True(RunUntil(() => locking.targetLockState == Game.Weapon.TargetLockState.Locked), Log);
			Assert.True(RunUntil(() => Hud("Target/Distance/_text").GetComponent<Text>().text != ""), Log);

			Assert.True(Hud("Target/Marker").gameObject.activeSelf && Hud("Target/LockingMarker").gameObject.activeSelf && Hud("Target/LockLimits").gameObject.activeSelf);
			Assert.Equal(bot.name, Hud("Target/Name/_textMesh").GetComponent<TextMesh>().text);
			Assert.Equal(Vector3.Distance(player.transform.position, bot.transform.position).ToString("0") + " m", Hud("Target/Distance/_text").GetComponent<Text>().text);
			Assert.Equal(Damage(bot).hp / Damage(bot).maxHP, Fill(Hud("Target/Health")), 3);
			Assert.False(Hud("Target/Lock/_doubleMarker").gameObject.activeSelf);
			Assert.True(UnityEngine.EventSystems.EventSystem.Click(Hud("Target/Lock/_btn").gameObject));
			Assert.True(((Game.Weapon.LockTargetController)locking).isLocked);
			Assert.True(Hud("Target/Lock/_doubleMarker").gameObject.activeSelf);

			Assert.True(Hud("Target/Marker/Left").gameObject.activeSelf && Hud("Target/Crosshair/Left").gameObject.activeSelf);
			((Game.Camera.ThirdPersonCameraController)Game.Camera.CameraController.instance).yaw += 180;
			Assert.True(RunUntil(() => !Hud("Target/Marker/Left").gameObject.activeSelf), Log);
			Assert.True(Hud("Target/Marker").gameObject.activeSelf);
			Assert.False(Hud("Target/Crosshair/Left").gameObject.activeSelf);
			Assert.True(RunUntil(() => !Hud("Target/Health/_healthBarController/_healthBarView").gameObject.activeSelf), Log);
			Assert.Null(Game.Common.Iface.FindIface<Game.Weapon.ITargetController>(player).target);
		}

		// The player's health bar follows its mech's health as the bot's fire takes it, beside
		// its heal limit; its shield bar shows only once the mech takes on a shield, then the
		// shield and its mark of a shield that is up; its speed gauge the mech's speed as it
		// walks; the match timer counts the match down.
		[AppJob]
		public void ThePlayersGaugesFollowItsMechAndTheMatchTimerCountsDown()
		{
			var (player, bot) = Fight(5);
			Text timer = Hud("MatchTimer/_timer/_text").GetComponent<Text>();
			string time = timer.text;
			Assert.InRange(TimeSpan.ParseExact(time, @"mm\:ss", null).TotalSeconds, 5, GameHost.BotMatchSeconds);
			Assert.True(RunUntil(() => timer.text != time), Log);
			Assert.True(string.CompareOrdinal(timer.text, time) < 0, timer.text);

			Assert.True(RunUntil(() => Damage(player).hp < Damage(player).maxHP), Log);
			Assert.Equal(Damage(player).hp / Damage(player).maxHP, Fill(Hud("Health")), 3);
			Assert.Equal(Damage(player).HealLimit / Damage(player).maxHP, Fill(Hud("Health/_healthBarController/_healthBarView/_healLimitViewDelegates0")), 3);

			// The mech takes on an energy shield, as the source of a shield equipment on it does.
			Transform shieldBar = Hud("Shield/_energyShieldBarController/_energyShieldBarView");
			Assert.False(shieldBar.gameObject.activeSelf);
			Assert.Equal(0, Fill(Hud("Shield")));
			var source = new GameObject("ShieldSource").AddComponent<Game.Weapon.EnergyShieldSource>();
			var shield = new GameObject("ShieldSystem").AddComponent<Game.Weapon.EnergyShieldSystem>();
			GameHost.Set(shield, "_colliders", new Game.Weapon.EnergyShieldCollider[0]);
			GameHost.Set(source, "_maxHP", 50f);
			GameHost.Set(source, "_shieldSystemPrefab", shield.gameObject);
			source.actor = player;
			Assert.True(shieldBar.gameObject.activeSelf);
			Assert.Equal(1, Fill(Hud("Shield")));
			Assert.True(shieldBar.Find("_activeDelagates0").gameObject.activeSelf);

			// The mech walks 0.1 m a frame, as its animation's root motion moves it, then stops.
			Text speed = Hud("Speed").GetComponent<Text>();
			Assert.True(RunUntil(() => { player.transform.position += new Vector3(0.1f, 0, 0); return speed.text != "0.00 Km/h"; }), Log);
			Assert.True(RunUntil(() => speed.text == "0.00 Km/h"), Log);
		}

		// In an online match whose game server gives the player two resurrection tokens, a
		// resurrection costing one: once the player's mech is destroyed, the spawn panel offers it
		// again, and a click on its slot brings it back for a token.
		[AppJob]
		public void APlayerWithTokensResurrectsADestroyedMechFromTheSpawnPanelAndTheTokenCountFalls()
		{
			Mech mech = OnlineMech();
			Text tokens = Hud("Tokens/_currencyCount").GetComponent<Text>();
			Assert.Equal("2", tokens.text);

			// The game server's notice of a kill that brings the player a token.
			OnlineMatchJobTests.MatchView.RPC("Kill", PhotonTargets.All, -1, 0, 0, (short)1, (short)3, (short)1);
			Assert.Equal("3", tokens.text);
			Assert.Equal("1", Hud("TokensAcquired/_resurrectionTokens").GetComponent<Text>().text);

			// The game server's update of the mech's health: destroyed.
			mech.GetComponent<PhotonView>().RPC("RemoteUpdateHpV2", PhotonTargets.All, 0, 0f, 100f, new int[0]);
			Mech back = MatchJobTests.PickedOnTheSpawnPanel(0);

			Assert.Equal(mech.inventoryId, back.inventoryId);
			Assert.Equal("2", tokens.text);
			Assert.Equal("-1", Hud("Resurrected/_currency").GetComponent<Text>().text);
			OnlineMatchJobTests.Finish();
		}

		// In that online match, the game server's notice of a second kill in a row by the player's
		// mech: the multi-kill banner, moved into the HUD, shows the streak's text with its sound,
		// and the bonus token shows the streak.
		[AppJob]
		public void ThePlayersKillStreakShowsTheMultiKillBannerAndTheBonusToken()
		{
			Mech mech = OnlineMech();
			Transform anchor = Hud("MultiKill");
			var banner = anchor.GetComponentInChildren<GameUI.MultiKillView>();
			Assert.NotNull(banner);

			OnlineMatchJobTests.MatchView.RPC("Kill", PhotonTargets.All, mech.GetComponent<PhotonView>().viewID, 1000, 10000, (short)2, (short)2, (short)0);

			Assert.Equal(Game.Localization.Localization.GetText("combat/multikill/kill_2", true), banner.transform.Find("_series").GetComponent<Text>().text);
			Assert.NotNull(banner.transform.Find("_audio").GetComponent<AudioSource>().clip);
			Assert.True(Hud("BonusToken").gameObject.activeInHierarchy);
			Assert.Equal("X2", Hud("BonusToken/_killStreakSize").GetComponent<Text>().text);
			OnlineMatchJobTests.Finish();
		}

		// The player's mech in an online match whose game server gives the player two resurrection
		// tokens, a resurrection costing one (a running bot match is left first, once the menu is
		// back, and the player has bot matches off).
		private static Mech OnlineMech()
		{
			LeftBotMatch();
			int bots = PlayerPrefs.GetInt("EnableBots");
			PlayerPrefs.SetInt("EnableBots", 0);
			try
			{
				OnlineMatchJobTests.ConnectedMatch<KOHMatch>();
			}
			finally
			{
				PlayerPrefs.SetInt("EnableBots", bots);
			}
			Assert.True(RunUntil(() => Game.Actor.PlayerActor.instance is Mech), Log);
			return (Mech)Game.Actor.PlayerActor.instance;
		}

		// The mech of charges spends one on a click: its control's watchers show the count fall
		// and the time to the next charge, its mark of the ready state goes while the cooldown's
		// panel shows, and once the cooldown ends it is ready again; the charge comes back.
		[AppJob]
		public void TheAbilityControlsChargeViewsFollowTheCharges()
		{
			AppJobs.BootMenu(Replies);
			var ability = AbilityJobTests.Spawned(1, 8).GetComponent<Game.Abilities.NetworkAbilityCustomizable>();
			Assert.True(RunUntil(() => AbilityJobTests.Control() != null), Log);
			Transform control = AbilityJobTests.Control().transform.parent;
			Text count = control.GetComponentInChildren<GameUI.Tools.ValueViewDelegates.TextIntValueViewDelegate>().transform.Find("_text").GetComponent<Text>();
			Transform ready = control.GetComponentInChildren<GameUI.Gameplay.Abilities.ContinuousWatchers.WatcherOverStates>(true).transform;
			Assert.Equal("2", count.text);
			Assert.True(ready.gameObject.activeSelf);

			AbilityJobTests.Press();

			Assert.Equal("1", count.text);
			Assert.Equal("Cooldown", ability.CurrentState.Id);
			Assert.False(ready.gameObject.activeSelf);
			Assert.True(control.Find("Cooldown").gameObject.activeSelf);
			Transform regeneration = control.GetComponentInChildren<GameUI.Gameplay.Abilities.ContinuousWatchers.ChargeContainerView>().transform;
			Assert.Equal(1, Fill(regeneration));
			Assert.True(RunUntil(() => ready.gameObject.activeSelf), Log);
			Assert.InRange(Fill(regeneration), 0.01f, 0.99f);
			Assert.True(RunUntil(() => count.text == "2", 300), Log);
		}
	}

	[Collection("Engine")]
	public class HudJobProcessTests
	{
		[Fact]
		public void TheHudJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(HudJobTests));
		}
	}
}
