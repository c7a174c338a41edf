// The battle HUD's parts over and about the mechs (DESIGN.md "Engine content"), made by the one
// builder (GameHost.Content.Builder.cs) in the battle UI's HUD: a marker over each mech with its
// name and health bar, the player's target (its marker, lock, name, distance and bars), the
// player's own gauges and healer indicator, the match's resurrection tokens and kill streak, and
// a mech whose ability's charges its control watches. The table holds only what the code cannot
// tell: the classes the editor placed, the values a job needs (the markers' distances, a gauge's
// period, the text formats, the ability's charges) and the links of a part to the object it sits
// on.
using System;
using System.Linq;
using Game.UI;
using UnityEngine;

namespace Host
{
	public sealed partial class GameHost
	{
		/// <summary>The mech type carrying an ability of charges, whose control watches them.</summary>
		public const string ChargesMech = "stacker";

		private static void RegisterHud()
		{
			GameObject hud = (GameObject)ValueAt(Resources.Load<GameObject>("UI/GameplayUI").GetComponent<GameplayUI>(), "_hud");

			// The marker over a mech, which the HUD's marker manager makes for each team member
			// within 100 m: its name, and its health bar on the screen where the player's setting
			// shows it.
			Component marker = Build("UI/Battle/ActorMarker", "Game.UI.ActorMarker");
			SetPath(marker, "_name._marker", marker);
			SetPath(marker, "_crown._marker", marker);
			// The free-for-all's frag leader's crown over it and at the screen's edge, in the places'
			// colours, its picture one level below the builder's depth, with its place's number.
			SetPath(marker, "_crown._crown._winnerCrown._image", new Part("UnityEngine.UI.Image"));
			Places(marker, "_crown._crown");
			Crown(marker, "_crown._crown._winnerCrown");
			Crown(marker, "_crown._offscreenCrown");
			Built(BlankChild(marker.gameObject, "HealthBar"), "GameUI.ActorMarkerHealthBarController", ("_actorMarker", marker),
				("_watchedStates", new[] { ActorMarker.MarkerState.OnScreen }), ("_watchedTypes", MarkerTypes.Friend | MarkerTypes.Squad | MarkerTypes.Enemy),
				("_healthBarController._healthBarView._hitPointsViewDelegates", Bar()));
			const float markerDistance = 100 * 100;
			Built(BlankChild(hud, "Markers"), "Game.UI.ActorMarkerManager", ("_markerPrefab", marker.gameObject),
				("_maxEnemyMarkerDistance", markerDistance), ("_maxFriendMarkerDistance", markerDistance), ("_maxSquadMarkerDistance", markerDistance));

			// The player's target where it shows on the screen: its marker, its marker once locked
			// and the lock's limits, its name, distance and bars, the crosshair, and the lock
			// button cycling the locked targets where the player's settings have it.
			GameObject target = BlankChild(hud, "Target");
			Built(target, "Game.UI.PlayerTargetUIMetrics");
			foreach (string kind in new[] { "Marker", "LockingMarker" })
				Built(BlankChild(target, kind), "Game.UI.PlayerTarget" + kind, ("_baseDistance", 100f), ("_convergenceSpeed", 1f), ("_skipUpdateFrameCount", 1));
			Limits(Built(BlankChild(target, "LockLimits"), "Game.UI.PlayerTargetLockLimits"));
			Built(BlankChild(target, "Name"), "Game.UI.PlayerTargetNameText");
			Built(BlankChild(target, "Distance"), "Game.UI.PlayerTargetDistanceText", ("_format", "{0:0} m"));
			Built(BlankChild(target, "Health"), "GameUI.TargetHealthBar", ("_healthBarController._healthBarView._hitPointsViewDelegates", Bar()));
			Built(BlankChild(target, "Shield"), "GameUI.TargetEnergyShieldBar", ("_energyShieldBarController._energyShieldBarView._hpDelegates", Bar()));
			Built(BlankChild(target, "Crosshair"), "Game.UI.ContextCrosshair", ("_highlightSecondsCount", 0.5f));
			Component lockView = Built(BlankChild(target, "Lock"), "Game.UI.LockTargetView", ("_btn", new Handler("OnClickNext")));
			Limits((Component)ValueAt(lockView, "_lockLimits"));
			// The target's overlays show their parts while the target is on the screen, and hide
			// them when it leaves it.
			foreach (string overlay in new[] { "Marker", "LockingMarker", "Crosshair" })
				Limits(target.transform.Find(overlay).GetComponent<ViewportDependentObject>());
			Limits((Component)ValueAt(lockView, "_doubleMarker"));

			// The player's own gauges: health, energy shield and speed.
			Built(BlankChild(hud, "Health"), "GameUI.PlayerHealthBar", ("_healthBarController._healthBarView._hitPointsViewDelegates", Bar()));
			Built(BlankChild(hud, "Shield"), "GameUI.PlayerEnergyShieldBar", ("_energyShieldBarController._energyShieldBarView._hpDelegates", Bar()));
			Built(BlankChild(hud, "Speed"), "SpeedView", ("_updatePeriod", 0.5f));
			// The player's healer indicator, shown while its mech carries a heal weapon.
			Built(BlankChild(hud, "Healer"), "GameUI.PlayerHealerInfo",
				("_healerInfoController._healerInfoView._isHealerViewDelegates", new[] { new Part("GameUI.Tools.BoolViewDelegates.GameObjectBoolViewDelegate") }));
			// The health bars (the markers', the target's and the player's) also show the heal
			// limit and a mark once healed up to it, the shield bars a mark while the shield is up;
			// each bar's view shows only while it has a mech, or a shield.
			foreach (Component health in hud.GetComponentsInChildren<GameUI.HealthBarController>(true).Concat(marker.GetComponentsInChildren<GameUI.HealthBarController>(true)))
				BarViews((Component)ValueAt(health, "_healthBarView"), ("_healLimitViewDelegates", Bar()), ("_healLimitAchievedViewDelegates", Shown()));
			foreach (Component shield in hud.GetComponentsInChildren<GameUI.EnergyShieldBarController>(true))
				BarViews((Component)ValueAt(shield, "_energyShieldBarView"), ("_activeDelagates", Shown()));

			// The match's resurrection tokens, shown in every state of the panel and the player's
			// mech, what a kill brings, and the notice of a mech brought back.
			const UI.Battle.Resurrection.MatchSpawnPanelState panel = (UI.Battle.Resurrection.MatchSpawnPanelState)7;
			const UI.Battle.Resurrection.MatchActorState actor = (UI.Battle.Resurrection.MatchActorState)7;
			Built(BlankChild(hud, "Tokens"), "UI.Battle.Resurrection.MatchCurrency", ("_currencyType", global::Game.Core.ResurrectionService.MatchCurrencyType.Token),
				("_panelState", panel), ("_actorState", actor));
			Built(BlankChild(hud, "TokensAcquired"), "UI.Battle.Resurrection.TokenAcquiredLabel");
			Built(BlankChild(hud, "Resurrected"), "UI.Battle.Resurrection.ResurrectionNotificationPanel");
			// The player's mech's kill streak while resurrection for tokens is on.
			Built(BlankChild(hud, "BonusToken"), "UI.Battle.Resurrection.BonusToken", ("_panelState", panel), ("_actorState", actor));

			// A mech's ability that spends one of its two charges on a click, then cools down for
			// a second and is ready again while a charge is left; a charge comes back every 5 s.
			// Its control shows the panel of each state (a click on it passing on to the ability),
			// the cooldown's time left, and watches the charges: their count, the time to the next
			// one, and a mark while it is ready.
			Component charges = Ability(ChargesMech, "Game.Abilities.NetworkAbilityCustomizable", null,
				("_chargeContainer._charges", 2), ("_chargeContainer._maxCharges", 2), ("_chargeContainer._regenerationPeriod", 5f));
			SetPath(charges, "_states", new[] { new Part("Game.Abilities.States.Charges.AbilityStateWaitForClickWithCharges", ("_id", "Ready")),
				new Part("Game.Abilities.States.Charges.AbilityStateWithCooldownAndCharges", ("_id", "Cooldown"), ("_cooldown", 1f)) });
			Component control = Build("UI/Abilities/" + ChargesMech, "GameUI.Gameplay.Abilities.AbilityCustomizableController");
			StatePanels(control, ("Ready", ""), ("Cooldown", "WithCooldownAndCharges"));
			SetPath(control, "_continuousWatchersController._abilityContinouosWatchers", new[]
			{
				ChargesWatcher(),
				new Part("GameUI.Gameplay.Abilities.ContinuousWatchers.WatcherOverStates", ("_stateIds", new[] { "Ready" })),
			});
		}

		// A customizable ability's control's watcher of its charges: their count and the time to the next one.
		private static Part ChargesWatcher()
		{
			return new Part("GameUI.Gameplay.Abilities.ContinuousWatchers.ChargeContainerWatcher", ("_chargeContainerView._regenerationViewDelegates", Bar()),
				("_chargeContainerView._chargeViewDelegates", new[] { new Part("GameUI.Tools.ValueViewDelegates.TextIntValueViewDelegate") }));
		}

		// A bar's view of a value: a picture filled as far as the value goes.
		private static Part[] Bar()
		{
			return new[] { new Part("GameUI.Tools.ValueViewDelegates.ImageFloatValueViewDelegate") };
		}

		// A mark shown while what it marks holds.
		private static Part[] Shown()
		{
			return new[] { new Part("GameUI.Tools.BoolViewDelegates.GameObjectBoolViewDelegate") };
		}

		// A bar's view with the views given, shown only while its bar has what it shows (its own
		// object the view of that).
		private static void BarViews(Component view, params (string Field, object Value)[] values)
		{
			foreach (var value in values)
				SetPath(view, value.Field, value.Value);
			SetPath(view, "_availabilityViewDelegates", new GameUI.Tools.BoolViewDelegates.BoolViewDelegate[] { view.gameObject.AddComponent<GameUI.Tools.BoolViewDelegates.GameObjectBoolViewDelegate>() });
		}

		// The two edges of a target's overlay (a lock's limits, a marker, the crosshair), about its target.
		private static void Limits(Component limits)
		{
			SetPath(limits, "_elements", new[] { BlankChild(limits.gameObject, "Left"), BlankChild(limits.gameObject, "Right") });
		}
	}
}
