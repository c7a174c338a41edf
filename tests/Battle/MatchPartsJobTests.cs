using System;
using System.IO;
using System.Linq;
using BattleMechs.Client.Api.V1.Matchmaking2;
using Game.Core;
using Game.Match;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Battle
{
	// The match parts, run as the program joins them: the play button starts a bot match
	// (MatchJobTests) or, with the players' queue on, an online match of the mode the hangar
	// server's room names (OnlineMatchJobTests, whose game server's RPCs the test sends to the
	// match's view); each match puts up its mode's score HUD and finish message, and the battle
	// UI's HUD holds the notices and the minimap.
	[Collection("Engine")]
	public class MatchPartsJobTests
	{
		// The online jobs' hangar replies with the bot jobs' garage, where a bot match, while the
		// player's setting allows them, is matched without the players' queue, and its damage is
		// scaled by one band of the player's health: the player takes half and deals twice; the game
		// server's rooms are for eight players, King of the Hill's played to 100.
		private const string DamageBand = "<rangeModifiers><BotGameDamageRangeModifier><fromHpPercent>100</fromHpPercent><incomePercent>50</incomePercent>"
			+ "<outcomePercent>200</outcomePercent></BotGameDamageRangeModifier></rangeModifiers>";

		private static void Replies()
		{
			OnlineMatchJobTests.Replies();
			MatchJobTests.GarageReplies();
			foreach (string file in new[] { "garagewithtypes2.xml", "garage2.xml" })
				File.WriteAllText(Path.Combine(AppJobs.Replies, file), File.ReadAllText(Path.Combine(AppJobs.Replies, file))
					.Replace("<disabledMatchesWithPlayersBeforeBots>false<", "<disabledMatchesWithPlayersBeforeBots>true<").Replace("<rangeModifiers />", DamageBand));
			NetworkingPeer.TestSetRoomProperties(new ExitGames.Client.Photon.Hashtable { { "MaxPlayersInBattle", 8 }, { "KothTargetScores", 100 } });
		}

		// The player's setting of bot matches: off, the play button joins the players' queue.
		private static void Bots(bool on)
		{
			PlayerPrefs.SetInt("EnableBots", on ? 1 : 0);
		}

		// A bot match with at least five seconds to run, an online match finished first.
		private static KOHBotMatch BotMatch()
		{
			AppJobs.BootMenu(Replies);
			Bots(true);
			if (Match.instance is NetworkMatch)
				OnlineMatchJobTests.Finish();
			return MatchJobTests.StartedBotMatch(5);
		}

		// The connected online match of the mode, a bot match left first.
		private static T Online<T>(GameMode mode) where T : NetworkMatch
		{
			AppJobs.BootMenu(Replies);
			Bots(false);
			if (Match.instance is KOHBotMatch)
			{
				((KOHBotMatch)Match.instance).LeaveMatch(GameHost.MenuScene, -1, LeaveMatchReason.leave_gameplayui);
				Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && Match.instance == null, 600), Log);
			}
			return OnlineMatchJobTests.ConnectedMatch<T>(mode);
		}

		// The game server's RPC to the match.
		private static void Rpc(string method, params object[] values)
		{
			OnlineMatchJobTests.MatchView.RPC(method, PhotonTargets.All, values);
		}

		// A part's child as the builder names it after its field (a path of names).
		private static T Part<T>(Component root, string path) where T : Component
		{
			return root.transform.Find(path).GetComponent<T>();
		}

		private static T Hud<T>(Func<T, bool> which = null) where T : Component
		{
			T found = null;
			Assert.True(RunUntil(() => (found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(which ?? (t => true))) != null), Log);
			return found;
		}

		// The robots a team's view shows lit.
		private static int Robots(Component provider)
		{
			Transform view = provider.transform.Find("_view");
			return view.Cast<Transform>().Count(icon => icon.name.StartsWith("_teamMemberForeground") && icon.gameObject.activeSelf);
		}

		private static bool Shows(Text text, string value)
		{
			return RunUntil(() => text.text == value, 60);
		}

		// The bot match's HUD shows both teams' robots and their scores' bars; the server's score
		// updates reach each online mode's HUD: King of the Hill's beacon too.
		[AppJob]
		public void EachModesHudShowsItsScoreRobotsAndBeacon()
		{
			KOHBotMatch bot = BotMatch();
			Assert.True(RunUntil(() => bot.matchState == MatchState.InProgress && bot.team.Members.Count == 2), Log);
			Game.Team.Team enemies = Game.Team.TeamManager.GetTeamWithIndex(1 - bot.team.index);
			var kohScore = Hud<KOHTeamScoreHUD>(h => h.friendlyTeam);
			Assert.True(RunUntil(() => Robots(kohScore.transform.Find("#AllyRobots")) == 2 && Robots(kohScore.transform.Find("#EnemyRobots")) == enemies.Members.Count), Log);
			Assert.Equal(bot.winScore, Part<Game.UI.SliderFloatValueRange>(kohScore, "_scoreComponent").maxValue);

			// A team's bar counts down the points it still needs (team 0 the player's).
			Online<KOHMatch>(GameMode.KOTH);
			kohScore = Hud<KOHTeamScoreHUD>(h => h.friendlyTeam);
			Rpc("SyncStateRPC", 0L, 5L | 7L << 16);
			Assert.True(RunUntil(() => Part<Slider>(kohScore, "_scoreComponent").value == 95 && Part<Slider>(kohScore, "#Enemy/_scoreComponent").value == 93, 60), Log);

			Online<KingOfTheHillMatch>(GameMode.KingOfTheHill);
			var kothScore = Hud<KothTeamScoreHUD>();
			// Zone 0 on, its handle at 7/15 on the player's side, its pool at 31/63.
			Rpc("KothSyncStateRpc", new[] { 0x1000 | 31 << 6 | 7 }, 4L | 2L << 16);
			Assert.True(RunUntil(() => Part<Slider>(kothScore, "_scoreComponent").value == 96 && Part<Slider>(kothScore, "#Enemy/_scoreComponent").value == 98, 60), Log);
			Assert.True(RunUntil(() => Mathf.Approximately(Part<Image>(kothScore, "#Beacon/_view/_capturingProgress").fillAmount, 7 / 15f)
				&& Mathf.Approximately(Part<Image>(kothScore, "#Beacon/_view/_beaconCapacity").fillAmount, 31 / 63f), 60), Log);

			Online<TDMMatch>(GameMode.TDM);
			var tdmScore = Hud<TDMMatchUIView>();
			Rpc("TdmScoresChanged", new[] { 3, 1 });
			Assert.True(Shows(Part<Text>(tdmScore, "_allyScore"), "3") && Shows(Part<Text>(tdmScore, "_enemyScore"), "1"), Log);

			// The player (actor 1) with three kills, the first place, which its mech's marker (hidden,
			// as the player's own) holds as the frag leader's crown, its number in the winners' colour.
			Online<FreeForAllMatch>(GameMode.FFA);
			var ffaScore = Hud<FreeForAllScoreView>();
			Mech player = MatchJobTests.SpawnedPlayer();
			Rpc("FreeForAllSyncState", new[] { 1 << 8 | 3 });
			Assert.True(Shows(Part<Text>(ffaScore, "_killsCountLabel"), "3") && Shows(Part<Text>(ffaScore, "_placeLabel"), "1"), Log);
			Text leader = Part<Text>(UnityEngine.Object.FindObjectsOfType<Game.UI.ActorMarker>(true).Single(marker => marker.actor == (object)player), "_crown/_crown/_position");
			Assert.Equal(("I", GameHost.WinnerPlaceColor), (leader.text, leader.color));
		}

		// The server's sync empties the pool of the King of the Hill zone that is on: the zone closes
		// and its ray no longer shows.
		[AppJob]
		public void AKingOfTheHillZoneWhosePoolEmptiesClosesAndHidesItsRay()
		{
			KingOfTheHillMatch match = Online<KingOfTheHillMatch>(GameMode.KingOfTheHill);
			KingOfTheHillCaptureZoneController zone = match.KingOfTheHillModel.CaptureZoneControllers[0];
			// Zone 0 on, its handle at 7/15 on the player's side, its pool at 31/63.
			Rpc("KothSyncStateRpc", new[] { 0x1000 | 31 << 6 | 7 }, 0L);
			Assert.True(RunUntil(() => zone.captureZone.state == CaptureZone.State.Neutral && zone.captureZone.neutralRay.activeSelf, 60), Log);

			// Still on, its handle at 8/15, its pool empty.
			Rpc("KothSyncStateRpc", new[] { 0x1000 | 8 }, 0L);
			Assert.True(RunUntil(() => zone.State == ZoneState.Disabled, 60), Log);

			Assert.Equal(CaptureZone.State.Disabled, zone.captureZone.state);
			Assert.False(zone.captureZone.neutralRay.activeSelf);
		}

		// The server's finish after the player's three kills: the free-for-all shows the first
		// place, the team deathmatch the lost match, each with its own message, then the menu.
		[AppJob]
		public void AFreeForAllAndATeamDeathmatchEndWithTheirOwnFinishMessages()
		{
			Online<FreeForAllMatch>(GameMode.FFA);
			Rpc("FreeForAllSyncState", new[] { 1 << 8 | 3 });
			var ffa = Hud<FFAMatchFinishMessage>();
			Rpc("BattleFinishedV2", (byte)KOHGame.FinishReason.Scores, (byte)BattleMechs.Client.Game.FinishResult.Victory, 1);
			Assert.True(RunUntil(() => ffa != null && ffa.transform.Find("_firstResult").gameObject.activeSelf, 60), Log);
			// A click on the result leaves the match.
			Assert.True(UnityEngine.EventSystems.EventSystem.Click(ffa.transform.Find("_firstResult").gameObject));
			Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && Match.instance == null), Log);

			Online<TDMMatch>(GameMode.TDM);
			var tdm = Hud<TDMatchFinishMessage>();
			Rpc("BattleFinishedV2", (byte)KOHGame.FinishReason.Kills, (byte)BattleMechs.Client.Game.FinishResult.Lose, 2);
			Assert.True(RunUntil(() => tdm != null && tdm.transform.Find("_lose").gameObject.activeSelf, 60), Log);
			Assert.False(tdm.transform.Find("_win").gameObject.activeSelf);
			Assert.True(UnityEngine.EventSystems.EventSystem.Click(tdm.transform.Find("_lose").gameObject));
			Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && Match.instance == null), Log);
		}

		// The bot and beacons matches' finish message: no result while they run, nor a tap on one
		// taken; at the end only the result reached (the bot match's draw at its time, the server's
		// victory), whose click leaves the match.
		[AppJob]
		public void TheBotAndBeaconsMatchesShowOnlyTheResultReachedAtTheirEnd()
		{
			string[] results = { "_win", "_lose", "_draw" };
			Func<MatchFinishMessage, string[]> shown = message => results.Where(result => message.transform.Find(result).gameObject.activeSelf).ToArray();
			foreach (var (start, reached) in new (Action, string)[] { (() => BotMatch(), "_draw"), (() => Online<KOHMatch>(GameMode.KOTH), "_win") })
			{
				start();
				var message = Hud<MatchFinishMessage>();
				Assert.Empty(shown(message));
				Assert.DoesNotContain(results, result => UnityEngine.EventSystems.EventSystem.Click(message.transform.Find(result).gameObject));
				if (Match.instance is KOHMatch)
					Rpc("BattleFinishedV2", (byte)KOHGame.FinishReason.Scores, (byte)BattleMechs.Client.Game.FinishResult.Victory, 1);
				Assert.True(RunUntil(() => shown(message).Length > 0, 600), Log);
				Assert.Equal(new[] { reached }, shown(message));
				Assert.True(UnityEngine.EventSystems.EventSystem.Click(message.transform.Find(reached).gameObject));
				Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == GameHost.MenuScene && Match.instance == null), Log);
			}
		}

		// The player's place in a free-for-all (the others' kills ahead of its own): the HUD's crown
		// shows in its place's colour at the first three, and hides below.
		[AppJob]
		public void TheFreeForAllsHudCrownShowsInThePlacesColourAtTheFirstThree()
		{
			Online<FreeForAllMatch>(GameMode.FFA);
			var score = Hud<FreeForAllScoreView>();
			var crown = Part<Image>(score, "_crownImage/_image");
			for (int place = 1; place <= 4; place++)
			{
				Rpc("FreeForAllSyncState", Enumerable.Range(2, place - 1).Select(other => other << 8 | 5).Append(1 << 8 | 3).ToArray());
				Assert.True(Shows(Part<Text>(score, "_placeLabel"), place.ToString()), Log);
				Assert.Equal(place <= 3, crown.gameObject.activeSelf);
				if (place <= 3)
					Assert.Equal(GameHost.PlaceColors[place - 1], crown.color);
			}
		}

		// A free-for-all that the server finishes once it runs, whose result (the bot match's, with
		// four players: the player first with three frags, then two, one and one) gives the player
		// the first place: the post-combat screen then shows its header in the first place's
		// colours, and its players' list each row's name in its colour (the player's, the others'),
		// each row's place number (the first three's in the winners' colour) and the first three's
		// crowns in their places' colours; its share makes the snapshot of the same.
		[AppJob]
		public void AfterAFreeForAllThePostCombatShowsThePlacesColoursCrownsAndNumbersAndSharesThem()
		{
			FreeForAllMatch match = Online<FreeForAllMatch>(GameMode.FFA);
			int from = AppJobs.Host.Log.Count;
			var result = (BattleMechs.Client.Message.Battle.BattleResultMessage)new System.Xml.Serialization.XmlSerializer(typeof(BattleMechs.Client.Message.Battle.BattleResultMessage))
				.Deserialize(new StringReader(File.ReadAllText(Path.Combine(AppJobs.Replies, "battle", "territorycontrol", "submit.xml"))));
			result.scores = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Battle.ScoreLineMessage>();
			foreach (var (player, frags) in new[] { ("standin-player-1", 3), ("bot-Gunner", 2), ("bot-Scout", 1), ("bot-Wingman", 1) })
				result.scores.Add(new BattleMechs.Client.Message.Battle.ScoreLineMessage { playerId = player, teamId = player, Frags = frags, kills = frags,
					money = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.IdWithLong>() });
			Reply("battle/territorycontrol/result", result);
			Assert.True(RunUntil(() => match.matchState == MatchState.InProgress), Log);
			Rpc("BattleFinishedV2", (byte)KOHGame.FinishReason.Scores, (byte)BattleMechs.Client.Game.FinishResult.Victory, 1);
			Func<GameUI.ScreensManager> screens = () => MenuContext.CoreGameUI.UIRoot.ScreensManager;
			Assert.True(RunUntil(() => Match.instance == null && MenuContext.CoreGameUI != null && screens().GetCurrentScreenType() == GameUI.ScreensManager.Screens.PostCombat, 600), Log);
			var view = screens().currentScreen.GetComponentInChildren<MVCS.View.PostCombat.PostCombatView>();
			Assert.True(RunUntil(() => Part<Image>(view.HeaderWidget, "_resultDataBlock/_backgroundLeft").color == GameHost.PlaceColors[0]), Log);
			Assert.Equal(GameHost.PlaceColors[0], Part<Image>(view.HeaderWidget, "_resultDataBlock/_glow").color);

			var places = new (Color, Color?, string, Color)[]
			{
				(GameHost.PlayerColor, GameHost.PlaceColors[0], "I", GameHost.WinnerPlaceColor), (GameHost.EnemyColor, GameHost.PlaceColors[1], "2", GameHost.WinnerPlaceColor),
				(GameHost.EnemyColor, GameHost.PlaceColors[2], "3", GameHost.WinnerPlaceColor), (GameHost.EnemyColor, null, "4", GameHost.LooserPlaceColor),
			};
			Tests.Menu.PopupJobTests.Click(view.ModeTabController.tabButtons[(int)MVCS.View.PostCombat.PostCombatMode.PlayersList], "");
			Assert.Equal(places, view.PlayersListInfoPanel.GetComponentsInChildren<MVCS.View.PostCombat.PostCombatPlayerListElement>().Select(row => Place(row, "_nameText")));

			(Color, Color?, string, Color)[] shared = null;
			Color sharedHeader = Color.clear;
			var made = new Tests.Screens.SnapshotMade<Game.Snapshot.PostCombatSnapshotScoreView>(snapshot =>
			{
				shared = snapshot.GetComponentsInChildren<Game.Snapshot.BattleScoreTeammateView>().Select(row => Place(row, "_playerNameText")).ToArray();
				sharedHeader = Part<Image>(snapshot, "_header/_resultDataBlock/_backgroundLeft").color;
			});
			Tests.Menu.PopupJobTests.Click(view, "ShareButton");
			Assert.True(RunUntil(() => made.Held && made.View == null && view.ShareButton.enabled), Log);
			Assert.Equal(places, shared);
			Assert.Equal(GameHost.PlaceColors[0], sharedHeader);
			Assert.DoesNotContain(AppJobs.Host.Log.Skip(from), line => line.StartsWith("Exception"));
		}

		// A free-for-all row as it shows: its name's colour, its crown's (none where it hides) and its
		// place's number in its colour.
		private static (Color, Color?, string, Color) Place(Component row, string name)
		{
			Image crown = Part<Image>(row, "_crown/_winnerCrown/_image");
			Text place = Part<Text>(row, "_crown/_position");
			return (Part<Text>(row, name).color, crown.gameObject.activeSelf ? crown.color : (Color?)null, place.text, place.color);
		}

		// The minimap of the bot match's location: the player's mech at its base and the zone,
		// each where the map's corners put their place in the location.
		[AppJob]
		public void TheMinimapShowsThePlayersMechAndTheZone()
		{
			KOHBotMatch match = BotMatch();
			Mech player = MatchJobTests.SpawnedPlayer();
			float scale = GameHost.MapRightTop.x / (GameHost.MapWorldRightTop.x - GameHost.MapWorldLeftBot.x);
			Func<Vector3, Vector2> onMap = world => new Vector2(world.x - GameHost.MapWorldLeftBot.x, world.z - GameHost.MapWorldLeftBot.z) * scale;
			var mechs = Hud<Game.UI.Battle.Map.MapMechs>();

			Func<RectTransform> marker = () => (RectTransform)mechs.transform.Find("Marker_Team" + match.team.index + "_" + ((Game.Team.ITeamMember)player).Index);
			Assert.True(RunUntil(() => marker() != null && marker().gameObject.activeSelf && marker().anchoredPosition == onMap(player.root.position)), Log);
			Assert.Equal(onMap(GameHost.ZonePosition), Part<RectTransform>(Hud<Game.UI.Battle.Map.MapBeacons>(), "_kohPointHuds0").anchoredPosition);
		}

		// The enemy bot's gun destroys the player's wingman, and the player's gun the enemy bot: the
		// HUD's kill lines name the killer, the gun and the destroyed, the player, the ally and the
		// enemy each in the colour of its side; the player's mech, destroyed with no weapon behind
		// it, gets a line of its own. Then the player leaves the match, which has no bot left.
		[AppJob]
		public void AKillShowsItsNoticeInTheHudWithEachSidesColour()
		{
			KOHBotMatch match = BotMatch();
			Mech player = MatchJobTests.SpawnedPlayer();
			Game.Team.Team enemies = Game.Team.TeamManager.GetTeamWithIndex(1 - match.team.index);
			Assert.True(RunUntil(() => enemies.Members.Count == 1 && match.team.Members.Count == 2), Log);
			Func<Game.Team.ITeamMember, object> gun = mech => Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(mech)[0].equipment.components[0];
			Func<Color, string, string> named = (color, name) => "<color=" + UIUtils.ColorToHex(color) + ">" + name + "</color>";
			var messages = Hud<GameUI.MatchMessageController>();

			Game.Common.Iface.FindIface<Game.Damage.IDamageController>(match.team.Members.First(member => member != player)).AffectHp(new Game.Damage.DamageInfo(1000, gun(enemies.Members[0]), 0));
			Game.Common.Iface.FindIface<Game.Damage.IDamageController>(enemies.Members[0]).AffectHp(new Game.Damage.DamageInfo(1000, gun(player), 0));
			Game.Common.Iface.FindIface<Game.Damage.IDamageController>(player).AffectHp(new Game.Damage.DamageInfo(1000, null, 0));

			string[] lines = messages.GetComponentsInChildren<GameUI.MatchMessageDestroy>().Select(l => Part<Text>(l, "_text").text).Where(text => text.Length > 0).ToArray();
			Func<string, string, bool> killed = (killer, destroyed) => lines.Any(line => line.StartsWith(killer + " [") && line.Contains("gun") && line.EndsWith("] " + destroyed));
			Assert.True(killed(named(GameHost.EnemyColor, GameHost.Bots[1]), named(GameHost.FriendColor, GameHost.Bots[0])), string.Join("\n", lines));
			Assert.True(killed(named(GameHost.PlayerColor, Player.name), named(GameHost.EnemyColor, GameHost.Bots[1])), string.Join("\n", lines));
			Assert.Contains(named(GameHost.PlayerColor, Player.name) + " destroyed", lines);
			match.LeaveMatch(GameHost.MenuScene, -1, LeaveMatchReason.leave_gameplayui);
			Assert.True(RunUntil(() => Match.instance == null && MenuContext.MatchmakingController != null, 600), Log);
		}

		// The bot match's band: a hit on the player's mech takes half, the player's gun's on its
		// wingman twice.
		[AppJob]
		public void ABotMatchScalesTheDamageByTheServersBand()
		{
			KOHBotMatch match = BotMatch();
			Mech player = MatchJobTests.SpawnedPlayer();
			Assert.True(RunUntil(() => match.team.Members.Count == 2), Log);
			var wingman = match.team.Members.First(member => member != (Game.Team.ITeamMember)player);
			var gun = Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(player)[0].equipment.components[0];
			var playerDamage = Game.Common.Iface.FindIface<Game.Damage.IDamageController>(player);
			var wingmanDamage = Game.Common.Iface.FindIface<Game.Damage.IDamageController>(wingman);
			float playerHp = playerDamage.hp, wingmanHp = wingmanDamage.hp;

			playerDamage.AffectHp(new Game.Damage.DamageInfo(10, null, 0));
			wingmanDamage.AffectHp(new Game.Damage.DamageInfo(10, gun, 0));

			Assert.Equal(playerHp - 5, playerDamage.hp);
			Assert.Equal(wingmanHp - 20, wingmanDamage.hp);
		}

		// What the match's view hears as the master client (the player here): the zone presences.
		private sealed class ZonePresence : MonoBehaviour
		{
			public readonly System.Collections.Generic.List<string> Sent = new System.Collections.Generic.List<string>();

			[RPC]
			private void MapZoneActorPresence(string zoneId, bool isInside)
			{
				Sent.Add(zoneId + (isInside ? " in" : " out"));
			}
		}

		// The player's mech walks ahead from its base into the online location's zone (the stand-in's
		// animator gives no root motion, so the test moves it there as its walk would): the match
		// tells the master client that the player is in it.
		[AppJob]
		public void ThePlayersMechWalkingIntoAZoneSendsItsPresenceToTheMasterClient()
		{
			Online<KOHMatch>(GameMode.KOTH);
			Mech player = MatchJobTests.SpawnedPlayer();
			var presence = OnlineMatchJobTests.MatchView.gameObject.AddComponent<ZonePresence>();

			player.transform.position = GameHost.MapZonePosition;

			Assert.True(RunUntil(() => presence.Sent.Count > 0, 10), Log);
			Assert.Equal(new[] { GameHost.MapZoneId + " in" }, presence.Sent);
		}
	}

	[Collection("Engine")]
	public class MatchPartsJobProcessTests
	{
		[Fact]
		public void TheMatchPartsJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(MatchPartsJobTests));
		}
	}
}
