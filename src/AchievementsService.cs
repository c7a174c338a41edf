/*
 * Fans out player, purchase, match, team, zone-capture and battle-result events to a fixed list of
 * achievement objects, and every registered achievement receives each notification. Begin
 * registers the achievements and then subscribes to player events and mail. Match wiring is
 * chained: a LoggerChangedMailMessage re-attaches the battle-result handler and calls
 * SubscribeToMatchStart, which either waits for the match to start or handles the start at once.
 * OnMatchStart then attaches the player-actor, match-finish and team handlers, and OnMatchFinished
 * detaches them. _playerTeamId is recorded when the player actor appears, so that zone captures
 * can be attributed to the player's team.
 */
using System;
using System.Collections.Generic;
using Game.Actor;
using Game.Core;
using Game.Damage;
using Game.Logger;
using Game.Mail;
using Game.Match;
using Game.Team;
using Game.Weapon;
using UnityEngine;
using BattleMechs.Client.Message.Battle;

public class AchievementsService : Service, IMailSubscriber<ZoneCaptured>, IMailSubscriber<LoggerChangedMailMessage>
{
	/// <summary>
	/// PlayerPrefs key holding the id of the player whose locally stored progress is kept;
	/// UpdateAchievements compares it with the loaded player's id.
	/// </summary>
	private const string _ownerPlayerId = "achievedPlayerId";

	private List<BaseGameAchievement> _achievements = new List<BaseGameAchievement>();

	/// <summary>
	/// Index of the local player's team, set in OnPlayerInstanceChanged; until then it stays -1,
	/// and ZoneCaptured team ids are compared against that.
	/// </summary>
	private int _playerTeamId = -1;

	public AchievementsService()
	{
	}

	/// <summary>
	/// Registration comes first so that the list is already filled when any subscribed handler
	/// iterates it.
	/// </summary>
	public override void Begin()
	{
		RegisterAchievements();
		SubscribeToPlayer();
	}

	/// <summary>
	/// Only the player and mail subscriptions are removed here; match and team handlers are removed
	/// in OnMatchFinished, and the logger handler in OnBattleResultRecieved.
	/// </summary>
	public override void End()
	{
		UnsubscribeFromPlayer();

	}

	private void SubscribeToPlayer()
	{
		MailMessenger.Subscribe<ZoneCaptured>(this);
		MailMessenger.Subscribe<LoggerChangedMailMessage>(this);

		Player.playerLoadedEvent += OnPlayerLoaded;
		Player.playerLevelUpEvent += OnPlayerLevelUp;
		Player.equipment.equipmentBoughtEvent += OnEquipmentBought;
		Player.garage.MechBoughtEvent += OnMechBought;
	}


	private void UnsubscribeFromPlayer()
	{
		MailMessenger.Unsubscribe<ZoneCaptured>(this);
		MailMessenger.Unsubscribe<LoggerChangedMailMessage>(this);

		Player.playerLoadedEvent -= OnPlayerLoaded;
		Player.playerLevelUpEvent -= OnPlayerLevelUp;
		Player.equipment.equipmentBoughtEvent -= OnEquipmentBought;
		Player.garage.MechBoughtEvent -= OnMechBought;
	}

	/// <summary>
	/// With no match instance nothing happens. NotStarted defers to MatchStartedEvent, InProgress
	/// runs the start handling immediately, and any other state does nothing.
	/// </summary>
	private void SubscribeToMatchStart()
	{
		IMatch match = Game.Match.Match.instance;
		if (match != null)
		{
			switch (match.matchState)
			{
				case MatchState.NotStarted:
					match.MatchStartedEvent += OnMatchStart;
					break;
				case MatchState.InProgress:
					OnMatchStart();
					break;
			}
		}
	}

	private void SubscribeToMatch()
	{
		IMatch match = Game.Match.Match.instance;

		if (match != null)
		{
			PlayerActor.InstanceChangedEvent += OnPlayerInstanceChanged;
			match.MatchFinishedEvent += OnMatchFinished;

			SubscribeToTeams();
		}
	}

	/// <summary>
	/// Also detaches MatchStartedEvent in case the start is still pending. The static PlayerActor
	/// handler is removed even when no match instance exists.
	/// </summary>
	private void UnSubscribeFromMatch()
	{
		PlayerActor.InstanceChangedEvent -= OnPlayerInstanceChanged;
		IMatch match = Game.Match.Match.instance;
		if (match != null)
		{
			match.MatchStartedEvent -= OnMatchStart;
			match.MatchFinishedEvent -= OnMatchFinished;

			UnSubscribeFromTeams();
		}
	}

	/// <summary>
	/// Teams form a ring linked through next, walked from index 0 until it wraps back, so this
	/// requires a team at index 0. Members already present are replayed through OnMemberAdded
	/// before the handlers are attached, so each one counts as a spawn exactly once.
	/// </summary>
	private void SubscribeToTeams()
	{
		var firstTeam = TeamManager.GetTeamWithIndex(0);
		var team = firstTeam;
		do
		{
			var members = team.Members;
			for (int i = 0; i < members.Count; i++)
			{
				OnMemberAdded(members[i], team);
			}

			team.memberAddedEvent += OnMemberAdded;
			team.memberRemovedEvent += OnMemberRemoved;

			team = team.next;
		}
		while (team != firstTeam);
	}

	/// <summary>
	/// Each current member is replayed as removed with null damage info, and OnMemberRemoved
	/// reports kills only when a causer is present, so these calls never count as kills.
	/// </summary>
	private void UnSubscribeFromTeams()
	{
		var firstTeam = TeamManager.GetTeamWithIndex(0);
		var team = firstTeam;
		do
		{
			var members = team.Members;
			for (int i = 0; i < members.Count; i++)
			{
				OnMemberRemoved(members[i], i, team, null);
			}

			team.memberAddedEvent -= OnMemberAdded;
			team.memberRemovedEvent -= OnMemberRemoved;

			team = team.next;
		}
		while (team != firstTeam);
	}

	/// <summary>
	/// Detaching before attaching keeps a single battle-result handler even when MatchLogger.info
	/// is the same object as before.
	/// </summary>
	private void OnLoggerChanged(IMatchInfo matchInfo)
	{
		UnSubscribeFromLogger();
		SubscribeToLogger();

		SubscribeToMatchStart();
	}

	private void SubscribeToLogger()
	{
		if (MatchLogger.info != null)
		{
			MatchLogger.info.battleResultRecievedEvent += OnBattleResultRecieved;
		}
	}

	private void UnSubscribeFromLogger()
	{
		if (MatchLogger.info != null)
		{
			MatchLogger.info.battleResultRecievedEvent -= OnBattleResultRecieved;
		}
	}

	public void MailReceived(LoggerChangedMailMessage message)
	{
		OnLoggerChanged(message.MatchInfo);
	}

	private void OnPlayerLoaded()
	{
		UpdateAchievements();
	}

	/// <summary>
	/// Also called from UpdateAchievements, so level-based achievements see the current level after
	/// a load as well as on each level-up.
	/// </summary>
	private void OnPlayerLevelUp()
	{
		int playerLevel = Player.level;

		foreach (var achievement in _achievements)
		{
			achievement.PlayerLevelUp(playerLevel);
		}
	}

	/// <summary>
	/// The handler detaches itself so the start is processed once per match. SubscribeToMatch
	/// replays existing team members as ActorSpawned calls, and OnPlayerInstanceChanged records the
	/// player's team for an actor that already exists.
	/// </summary>
	private void OnMatchStart()
	{
		var match = Game.Match.Match.instance as Game.Match.Match;
		match.MatchStartedEvent -= OnMatchStart;

		SubscribeToMatch();

		OnPlayerInstanceChanged(PlayerActor.instance);

		foreach (BaseGameAchievement achievement in _achievements)
		{
			achievement.MatchStarted();
		}

		if (PlayerActor.instance != null)
		{
			foreach (BaseGameAchievement achievement in _achievements)
			{
				achievement.PlayerActorSpawned();
			}
		}
	}

	/// <summary>
	/// The match counts as won only when the new state is Victory; any other finishing state passes
	/// false.
	/// </summary>
	private void OnMatchFinished(MatchState newMatchState, MatchState prevMatchState)
	{
		UnSubscribeFromMatch();

		foreach (var achievement in _achievements)
		{
			achievement.MatchFinished(newMatchState == MatchState.Victory);
		}
	}

	private void OnEquipmentBought(EquipmentFullInfo equipment)
	{
		foreach (var achievement in _achievements)
		{
			achievement.EquipmentBought(equipment);
		}
	}

	private void OnMechBought(MechFullInfo mech)
	{
		foreach (var achievement in _achievements)
		{
			achievement.MechBought(mech);
		}
	}

	private void OnMemberAdded(ITeamMember member, Team team)
	{
		foreach (var achievement in _achievements)
		{
			achievement.ActorSpawned();
		}
	}

	/// <summary>
	/// A kill is credited only when the damage causer is a weapon-bearing object other than the
	/// victim's own damage controller, and that weapon's actor is the local PlayerActor. The
	/// as-casts pass null when the actor or weapon is not that concrete type.
	/// </summary>
	private void OnMemberRemoved(ITeamMember member, int index, Team team, DamageInfo damageInfo)
	{
		var memberDamageController = Game.Common.Iface.FindIface<IDamageController>(member);
		var memberActor = Game.Common.Iface.FindIface<IActor>(member);

		if (memberActor != null)
		{
			IActor actor = null;
			IWeapon weapon = null;

			if (damageInfo != null && damageInfo.causer != null && damageInfo.causer != memberDamageController)
			{
				weapon = Game.Common.Iface.FindIface<IWeapon>(damageInfo.causer);
				if (weapon != null)
				{
					actor = weapon.actor;
				}
			}

			if (actor != null && actor == PlayerActor.instance)
			{
				foreach (var achievement in _achievements)
				{
					achievement.PlayerKillMech(actor as Mech, memberActor as Mech, weapon as Game.Weapon.Weapon);
				}
			}
		}
	}

	/// <summary>
	/// The team is recorded whatever the match state, but the spawn is reported to achievements
	/// only while the match is InProgress.
	/// </summary>
	private void OnPlayerInstanceChanged(IActor player)
	{
		if (player == null || Game.Match.Match.instance == null)
		{
			return;
		}

		var team = Game.Common.Iface.FindIface<ITeamMember>(player).Team;
		if (team != null)
		{
			_playerTeamId = team.index;
		}

		if (Game.Match.Match.instance.matchState != MatchState.InProgress)
		{
			return;
		}

		foreach (var achievement in _achievements)
		{
			achievement.PlayerActorSpawned();
		}
	}

	/// <summary>
	/// Every achievement hears of every capture, together with whether the player's team made it;
	/// only captures whose Invaders list holds the local player id also trigger
	/// PlayerCaptureKOHZone. The message is marked read after all achievements are notified.
	/// </summary>
	public void MailReceived(ZoneCaptured message)
	{
		bool playerTeamCaptured = message.TeamId == _playerTeamId;
		bool playerCaptured = message.Invaders.Contains(Player.id);

		foreach (var achievement in _achievements)
		{
			achievement.TeamCapturedKOHZone(message.ZoneID, playerTeamCaptured);
		}

		if(playerCaptured)
		{
			foreach (var achievement in _achievements)
			{
				achievement.PlayerCaptureKOHZone(message.ZoneID);
			}
		}

		MailMessenger.MarkMessageAsRead(message);
	}

	/// <summary>
	/// Detaching first means each logger subscription handles a single result. The player's
	/// position is the zero-based index in the player's team's score lines after sorting: third
	/// place gives 2, and a player missing from the list gives FindIndex's -1, which is passed on
	/// unchanged.
	/// </summary>
	private void OnBattleResultRecieved(BattleResultInfo result)
	{
		UnSubscribeFromLogger();

		var matchStorageService = ApplicationContext.MatchStorage;
		List<ScoreLineMessage> scoreLines = null;

		if (matchStorageService.LastMatchInfo.matchResult != null)
		{
			var teamLines = MatchUIUtils.GetTeamMemberScoreLines(matchStorageService.LastMatchInfo);
			if (teamLines != null)
			{
				teamLines.TryGetValue(matchStorageService.LastMatchInfo.playerTeamId, out scoreLines);
			}
		}

		if (scoreLines != null)
		{
			scoreLines.Sort(MatchUIUtils.BattleResultSortRules);
			var playerPos = scoreLines.FindIndex(fts => fts.playerId == matchStorageService.LastMatchInfo.playerId);

			foreach (var achievement in _achievements)
			{
				achievement.PlayerTeamResultPosition(playerPos);
			}
		}
	}
	
	/// <summary>
	/// List order is the order in which every event reaches the achievements.
	/// </summary>
	private void RegisterAchievements()
	{
		_achievements.Add(new LevelUpAchievement("<ACHIEVEMENT_ID_LEVEL_UP_2>", 6));
		_achievements.Add(new LevelUpAchievement("<ACHIEVEMENT_ID_LEVEL_UP_3>", 13));
		_achievements.Add(new LevelUpAchievement("<ACHIEVEMENT_ID_LEVEL_UP_4>", 20));

		_achievements.Add(new MatchFinishedAchievement("<ACHIEVEMENT_ID_MATCH_FINISHED_1>", 1, MatchFinishedAchievement.FinishEndTypes.Both));
		_achievements.Add(new MatchFinishedAchievement("<ACHIEVEMENT_ID_MATCH_FINISHED_5_WINS>", 5, MatchFinishedAchievement.FinishEndTypes.Wins));

		_achievements.Add(new EquipmentBoughtAchievement("<ACHIEVEMENT_ID_EQUIPMENT_BOUGHT>", 1, "Ecu_Left", "Ecu_Right"));
		_achievements.Add(new MechBoughtAchievement("<ACHIEVEMENT_ID_MECH_BOUGHT>", 1, new string[0]));

		_achievements.Add(new KillMechTypesAchievement("<ACHIEVEMENT_ID_MECH_KILL_5>", 5, new string[0]));
		_achievements.Add(new KillMechTypesAchievement("<ACHIEVEMENT_ID_MECH_KILL_10_DESTRIER>", 10, new []{"Destrier"}));
		_achievements.Add(new KillMechTypesAchievement("<ACHIEVEMENT_ID_MECH_KILL_10_SCHUTZE>", 10, new[] { "Schutze" }));
		_achievements.Add(new KillMechTypesAchievement("<ACHIEVEMENT_ID_MECH_KILL_10_PATTON>", 10, new[] { "Gl.Patton" }));
		_achievements.Add(new KillMechTypesAchievement("<ACHIEVEMENT_ID_MECH_KILL_10_COSSACK>", 10, new[] { "Cossack" }));
		_achievements.Add(new KillMechTypesAchievement("<ACHIEVEMENT_ID_MECH_KILL_10_GEPARD>", 10, new[] { "Gepard" }));

		_achievements.Add(new MaxSpawnsCountAchievement("<ACHIEVEMENT_ID_MECH_RESPAWN>", 1));

		_achievements.Add(new KillMechInFlyAchievement("<ACHIEVEMENT_ID_MECH_KILL_IN_FLY>", 10, new string[0]));

		_achievements.Add(new KillsInRowAchievement("Tricky", 1, 1f, new string[0]));

		_achievements.Add(new UniqTeamKOHZoneCaptureAchievement("<ACHIEVEMENT_ID_KOH_ZONE_CAPTURE>", 5, true));
		_achievements.Add(new PlayerKOHZonesCaptureAchievement("<ACHIEVEMENT_ID_KOH_ZONE_CAPTURE_PLAYER>", 5));

		_achievements.Add(new PlayerBattleResultPosAchievement("<ACHIEVEMENT_ID_MATCH_WINNER>", 1));
	}

	/// <summary>
	/// When the stored owner id differs from the current Player.id, all progress is reset before
	/// the new id is saved, so another account's progress is not reported. Progress is then brought
	/// up to date with the current level and reported.
	/// </summary>
	private void UpdateAchievements()
	{
		var savedPlayerId = PlayerPrefs.GetString(_ownerPlayerId, string.Empty);
		if (savedPlayerId != Player.id)
		{
			RemoveSavedAchievements();
		}

		PlayerPrefs.SetString(_ownerPlayerId, Player.id);
		PlayerPrefs.Save();

		OnPlayerLevelUp();
		SubmitSavedAchievements();
	}

	private void SubmitSavedAchievements()
	{
		foreach (var achievement in _achievements)
		{
			achievement.ReportProgress();
		}
	}

	private void RemoveSavedAchievements()
	{
		foreach (var achievement in _achievements)
		{
			achievement.ResetProgress();
		}
	}

	
}
