// The match parts (DESIGN.md "Engine content"), made by the one builder (GameHost.Content.Builder.cs):
// each mode's score HUD, a prefab under UI/Battle/ that its match puts up with its finish message
// (the team deathmatch and the free-for-all each their own), the bot match's damage bands, the
// notices, the match's timers and a minimap on the battle UI's HUD, the maps' corners, on the
// maps and in the locations, and the online location's map zone. The table holds only what the
// code cannot tell: the classes of the parts a field holds as a plain behaviour (a score a bar, a
// count a text), the formats of the texts, the corners, the zone, the free-for-all's places'
// colours, and the values the notices need.
using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Message.Battle.Event;
using Game.Match;
using Game.UI.Battle.Map;
using UnityEngine;

namespace Host
{
	public sealed partial class GameHost
	{
		/// <summary>The corners of the area a location's minimap covers, in the location's world.</summary>
		public static readonly Vector3 MapWorldLeftBot = new Vector3(-10, 0, -10);
		public static readonly Vector3 MapWorldRightTop = new Vector3(40, 0, 40);

		/// <summary>The corners of a minimap on its picture: the left bottom one at 0, the right top one here.</summary>
		public static readonly Vector2 MapRightTop = new Vector2(200, 200);

		/// <summary>The colours of the battle's names (BattleUIConfig): the player's, its allies', its enemies' and its squad mates'.</summary>
		public static readonly Color PlayerColor = new Color(1, 0.8f, 0), FriendColor = new Color(0.2f, 0.6f, 1), EnemyColor = new Color(1, 0.2f, 0.2f),
			SquadColor = new Color(0.4f, 1, 0.4f);

		/// <summary>The free-for-all's places' colours: the first's, the second's, the third's and the places' below them.</summary>
		public static readonly Color[] PlaceColors = { new Color(1, 0.8f, 0), new Color(0.75f, 0.75f, 0.8f), new Color(0.8f, 0.5f, 0.2f), new Color(0.4f, 0.4f, 0.4f) };

		/// <summary>The post-combat crowns' place numbers' colours: of the first three's with a frag, and of the others'.</summary>
		public static readonly Color WinnerPlaceColor = Color.yellow, LooserPlaceColor = Color.white;

		/// <summary>The post-combat header's colour and title of a won, a lost and a drawn battle.</summary>
		public static readonly Color WinColor = Color.green, DefeatColor = Color.red, DrawColor = new Color(1, 0.6f, 0);
		public const string WinTitle = "hangar/postcombat/victory", DefeatTitle = "hangar/postcombat/defeat", DrawTitle = "hangar/postcombat/draw";

		/// <summary>The id of the online location's map zone, ahead of the first team's base, and its place.</summary>
		public const string MapZoneId = "ahead";
		public static readonly Vector3 MapZonePosition = new Vector3(10, 0, 0);

		// The prefabs a match of each kind puts up as it starts (Match._matchAdditiveScene): its
		// finish message and its mode's score HUD.
		private static readonly Dictionary<string, string[]> MatchScenes = new Dictionary<string, string[]>
		{
			{ "KOHBotMatch", new[] { "UI/Battle/MatchFinishMessage", "UI/Battle/KOHScore" } },
			{ "KOHMatch", new[] { "UI/Battle/MatchFinishMessage", "UI/Battle/KOHScore" } },
			{ "TDMMatch", new[] { "UI/Battle/TDMatchFinishMessage", "UI/Battle/TDMScore" } },
			{ "KingOfTheHillMatch", new[] { "UI/Battle/MatchFinishMessage", "UI/Battle/KothScore" } },
			{ "FreeForAllMatch", new[] { "UI/Battle/FFAMatchFinishMessage", "UI/Battle/FFAScore" } },
		};

		private static void RegisterMatches()
		{
			// The finish messages (the bot and beacons matches' and the mode's own), each result
			// hidden until the finish shows it.
			var timeouts = new (string, object)[] { ("_showMessageTimeout", 0.2f), ("_leaveTimeout", 0.2f) };
			foreach (string message in new[] { "MatchFinishMessage", "TDMatchFinishMessage" })
				Build("UI/Battle/" + message, message, ("_win", Hidden), ("_lose", Hidden), ("_draw", Hidden), timeouts[0], timeouts[1]);
			Build("UI/Battle/FFAMatchFinishMessage", "FFAMatchFinishMessage", ("_firstResult", Hidden), ("_secondResult", Hidden), ("_thirdResult", Hidden),
				("_looserResult", Hidden), timeouts[0], timeouts[1]);
			// A click on a finish message's result leaves the match at once.
			string[] results = { "_win", "_lose", "_draw" };
			foreach (var (message, shown) in new[] { ("MatchFinishMessage", results), ("TDMatchFinishMessage", results),
				("FFAMatchFinishMessage", new[] { "_firstResult", "_secondResult", "_thirdResult", "_looserResult" }) })
				foreach (string result in shown)
					SetPath(Resources.Load<GameObject>("UI/Battle/" + message).GetComponent<BaseMatchFinishMessage>(), result, new Handler("OnClick"));

			// Each mode's score: the teams' scores on bars, King of the Hill's with its beacon, and
			// the robots left in each team; the team deathmatch's scores and robots as texts; the
			// free-for-all's kills and place, and the robots of the others.
			Part bar = new Part("Game.UI.SliderFloatValueRange");
			Part count = new Part("Game.UI.TextFloatValue", ("_format", "{0}"));
			Build("UI/Battle/KOHScore", "KOHTeamScoreHUD", ("friendlyTeam", true), ("_scoreComponent", bar), ("#Enemy", new Part("KOHTeamScoreHUD", ("_scoreComponent", bar))),
				("#AllyRobots", new Part("TeamRobotsProvider", ("_isMine", true))), ("#EnemyRobots", new Part("TeamRobotsProvider")));
			Build("UI/Battle/TDMScore", "Game.Match.TDMMatchUIView",
				("#Robots", new Part("Game.Match.TeamMemberCountProvider", ("_allyCountDependentComponent", count), ("_enemyCountDependentComponent", count))));
			Build("UI/Battle/KothScore", "KothTeamScoreHUD", ("_friendlyTeam", true), ("_scoreComponent", bar), ("#Enemy", new Part("KothTeamScoreHUD", ("_scoreComponent", bar))),
				("#Beacon", new Part("KothBeaconProvider", ("_view._capturingProgress.max", 1f), ("_view._beaconCapacity.max", 1f))));
			Crown(Build("UI/Battle/FFAScore", "FreeForAllScoreProvider", ("#Robots", new Part("FFATeamRobotsProvider"))), "_view._crownImage");

			// The bot match scales the damage to and from the player's mech by the server's bands of
			// its health.
			Built(Resources.Load<GameObject>("Matches/KOHBotMatch"), "Game.Match.BotMatch.KOHBotMatchHelper");

			// The HUD's notices and timers: the mode's name and the countdown before the start, the
			// match's time left, the kills (four lines, each shown for five seconds: the killer,
			// the weapon and the destroyed, in the colours of their sides, or with no weapon behind
			// it the destroyed alone, a text the localization passes on as it is), the multi-kill banner's
			// place, the player's mech's critical damage, the connection's state, and the player's
			// mech destroyed after the app was away half a minute.
			var ui = Resources.Load<GameObject>("UI/GameplayUI").GetComponent<GameplayUI>();
			GameObject hud = (GameObject)ValueAt(ui, "_hud");
			Built(BlankChild(hud, "ModeLabel"), "Game.Match.GameModeLabelProvider");
			Built(BlankChild(hud, "StartTimer"), "Game.Match.MatchStartTimeoutProvider");
			Built(BlankChild(hud, "MatchTimer"), "Game.Match.MatchEndTimeoutProvider");
			Part line = new Part("GameUI.MatchMessageDestroy", ("_timeToHide", 5f));
			Built(BlankChild(hud, "Messages"), "GameUI.MatchMessageController", ("_destroyedByWeaponMessageFormat", "<color={0}>{1}</color> [{2}] <color={3}>{4}</color>"),
				("_destroyedMessageFormat", "<color={0}>{1}</color> destroyed"),
				("_multiKillMessageFormat", "{0} <color={1}>{2}</color>"), ("_config._playerColor", PlayerColor), ("_config._friendColor", FriendColor),
				("_config._enemyColor", EnemyColor), ("_config._squadColor", SquadColor),
				("_container#Line0", line), ("_container#Line1", line), ("_container#Line2", line), ("_container#Line3", line));
			Built(BlankChild(hud, "MultiKill"), "MultiKillAnchor");
			Component critical = Built(BlankChild(hud, "CriticalNotifications"), "CriticalNotificationController", ("_showWeaponMessages", true), ("_showMotionMessages", true),
				("_showTowerMessages", true), ("_showJumpMessages", true), ("_showTargetingMessages", true),
				("_notificationPanel._maxBlocksCount", 3), ("_notificationPanel._blockTtl", 3f));
			// Its notices go after their time, when the block's hide animation ends.
			Animated((Component)ValueAt(critical, "_notificationPanel._notificationBlockPrefab"), "_animator", "Hide", "OnHideAnimationFinishedEvent");
			Built(BlankChild(hud, "Connection"), "ConnectionStateIndicator");
			Built(BlankChild(hud, "Downtime"), "NetActorDowntimeController", ("_maxPauseDuration", 30f));

			// The HUD's minimap, a map of the location without the map panel, and the map panel's
			// map, whose zone marker is a button to spawn there while the player's team holds it
			// (in the modes with zones); the corners on each map.
			MapLayers(Built(BlankChild(hud, "Minimap"), "Game.UI.Battle.Map.MapForSceneLoader", ("_mapPanel", null), ("_mapMechs.MapInfo", null), ("_mapBeacons.MapInfo", null),
				("_mapSpawnPoints.MapInfo", null), ("_mapSpawnPoints._spawnPointMarker", new Part("Game.UI.Battle.Map.SpawnPointView"))), new Part("UnityEngine.UI.Image"));
			var mapLoader = ui.GetComponentInChildren<MapPanelView>(true).GetComponentInChildren<MapForSceneLoader>(true);
			MapLayers(mapLoader, new Part("SpawnPointHUD"), new Part("SpawnPointsUI", ("_matchTypeMask", MatchType.BotKOH | MatchType.KOH | MatchType.KingOfTheHill)));
			// On the map panel's map a click on the player's base or on the zone's spawn button
			// chooses that point to spawn at (the base is the spawn service's point 99).
			var beacons = (Component)ValueAt(mapLoader, "_mapBeacons");
			SetPath(beacons, "_friendBase", new Handler("SelectSpawnPoint", SpawnService.MATCH_BASE_SPAWN_POINT_INDEX));
			Listen(beacons, ValueAt(beacons.GetComponentInChildren<SpawnPointHUD>(true), "_spawnUIElement"), new Handler("SelectSpawnPoint", 0));
			foreach (string map in new[] { "Scene" + BattleLocation, "Scene" + OnlineLocation, "MapDefault" })
				SetPath(Resources.Load<GameObject>("UI/Battle/Maps/" + map).GetComponent<MapContainer>(), "_rightTopTransform.anchoredPosition", MapRightTop);
		}

		// A free-for-all crown in the colours of the first three places (below them it keeps none and hides).
		private static void Crown(Component root, string crown)
		{
			foreach (var (field, place) in new[] { ("_firstColor", 0), ("_secondColor", 1), ("_thirdColor", 2) })
				SetPath(root, crown + "." + field, PlaceColors[place]);
		}

		// The post-combat header's colour sets of the free-for-all's places, each its place's colour.
		private static List<MVCS.View.PostCombat.HeaderColorSet> PlaceHeaderColors()
		{
			return PlaceColors.Select(color => new MVCS.View.PostCombat.HeaderColorSet { BgColor = color, GlowColor = color }).ToList();
		}

		// The post-combat header's entry of each battle result: a won, a lost or a drawn battle's
		// title, in its colours.
		private static List<MVCS.View.PostCombat.CommonHeaderColor> ResultHeaderColors()
		{
			return Enum.GetValues(typeof(BattleResult)).Cast<BattleResult>().Select(result =>
			{
				bool lost = result == BattleResult.DEFEAT || result == BattleResult.LOSE;
				Color color = result == BattleResult.DRAW ? DrawColor : lost ? DefeatColor : WinColor;
				return new MVCS.View.PostCombat.CommonHeaderColor { Result = result, TitleKey = result == BattleResult.DRAW ? DrawTitle : lost ? DefeatTitle : WinTitle,
					ColorSet = new MVCS.View.PostCombat.HeaderColorSet { BgColor = color, GlowColor = color } };
			}).ToList();
		}

		// A post-combat free-for-all crown's place number: in the winners' colour at the first three
		// (with a frag), in the others' below.
		private static void Places(Component root, string crown)
		{
			SetPath(root, crown + "._winnerPlace", WinnerPlaceColor);
			SetPath(root, crown + "._looserPlace", LooserPlaceColor);
		}

		// A map loader's layers, hidden until it shows those the match needs: the mechs' markers
		// pictures, the zone's marker holding the parts given.
		private static void MapLayers(Component loader, params Part[] zone)
		{
			foreach (string layer in new[] { "_mapMechs", "_mapBeacons", "_mapSpawnPoints" })
				SetPath(loader, layer, Hidden);
			SetPath(loader, "_mapMechs._markerOrigin", new Part("UnityEngine.RectTransform", ("", new Part("UnityEngine.UI.Image"))));
			SetPath(loader, "_mapBeacons._kohPointHuds", new[] { new Part("UnityEngine.RectTransform", Array.ConvertAll(zone, part => ("", (object)part))) });
		}

		// The corners of the area the location's minimap covers.
		private static void MapCorners(GameObject level)
		{
			Built(Child(level, "MapWorldMarkers"), "MapWorldMarkers", ("leftBotPoint.position", MapWorldLeftBot), ("rightTopPoint.position", MapWorldRightTop));
		}

		// The online location's map zones, which the online modes' matches watch: one zone, a trigger.
		private static void MapZones(GameObject level)
		{
			Built(Child(level, "MapZones"), "Game.Environment.MapZones", ("_matchTypeMask", MatchType.KOH | MatchType.TDM | MatchType.KingOfTheHill | MatchType.FreeForAll),
				("_zones", new[] { new Part("Game.Environment.MapZone", ("_id", MapZoneId), ("transform.position", MapZonePosition),
					("", new Part("UnityEngine.BoxCollider", ("isTrigger", true), ("size", new Vector3(4, 4, 4))))) }));
		}
	}
}
