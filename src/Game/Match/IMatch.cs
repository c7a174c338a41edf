/*
 * Contract for a running match as gameplay code sees it: its type, state and start timing with
 * their events, team assignment, mode settings, and flags choosing server-side behaviour. It also
 * spawns the player's mech at named points and serves the mech roster by slot index or by preset.
 * Leaving takes a target scene name and index plus a LeaveMatchReason.
 */
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message.Battle;
using Game.Actor;
using Game.Core;
using Game.Mutator;
using Game.Skin;
using Game.Snapshot;
using Game.Team;
using Game.Weapon;
using System;
using UnityEngine;

namespace Game.Match
{
	public interface IMatch
	{
		MatchType matchType { get; }
		MatchState matchState { get; }
		event Action<MechDataWrapper> OnMechResurrected;
		event Action MatchStartedEvent;
		event Action<MatchState, MatchState> MatchFinishedEvent;
		/// <summary>
		/// matchStartTime is a float while matchStartedLocalTime is a long, so convert before
		/// comparing one with the other.
		/// </summary>
		float matchStartTime { get; }
		long matchStartedLocalTime { get; }
		event Action<float> MatchStartTimeChangedEvent;
		float maxMatchDuration { get; }
		void DestroyPlayerActor();
		void LeaveMatch(string sceneName, int sceneIndex, LeaveMatchReason source);
		Team.Team team { get; }
		event Action<Team.Team> TeamAssignedEvent;
		string locationName { get; set; }
		GameMode GameMode { get; set; }
		GameType GameType { get; set; }
		MatchMakingType MmType { get; set; }
		int MaxTeamSize { get; set; }
		bool IsFriendlyFireEnabled { get; }
		bool NeedLaunchAutospawn { get; }
		int SpawnPresetIndex { get; }
		void SetSpawnPoints(SpawnPointSet[] spawnPoints);
		/// <summary>
		/// pointsByDistance is optional and defaults to null. The second overload names the mech by
		/// slot index instead of passing an actor.
		/// </summary>
		bool RequestSpawnPlayerActor(IActor actor, string pointName, byte[] pointsByDistance = null);
		bool RequestSpawnPlayerActor(int slotIndex, string pointName, byte[] pointsByDistance = null);
		/// <summary>
		/// These flags and the timeout are read-only here, so callers cannot change them through
		/// this interface.
		/// </summary>
		int UpdateHPTimeoutMillis { get; }
		bool DisableClientUpdateHP { get; }
		bool DamageCalculatedOnServer { get; }
		bool SyncAbilityOnServer { get; }
		bool SendRapidHits { get; }
		bool RemoteActorPhysicsControllerOn { get; }
		bool DamageFromPhysicalWeaponModificator { get; }
		bool IsAvailableMechLoaded { get; }
		bool HasMechsForInitialSelection { get; }
		int mechCount { get; }
		int availableMechsCount { get; }
		float TimeToNextSpawn { get; }
		/// <summary>
		/// The Async variant returns a MechResourceHolder, while GetMechBySlotIndex returns the
		/// IActor directly.
		/// </summary>
		MechResourceHolder GetMechBySlotIndexAsync(int slotIndex);
		IActor GetMechBySlotIndex(int slotIndex);
		MechDataWrapper GetMechDataBySlotIndex(int slotIndex);
		/// <summary>
		/// Takes both a slot and a preset index, unlike GetMechDataBySlotIndex, which takes only a
		/// slot.
		/// </summary>
		MechDataWrapper GetMechDataBySlotAndPresetForSelection(int slotIndex, int presetIndex);
		int GetSlotByMech(string mechId);
		int GetMechsCountFromPreset(int presetIndex);
		int GetPresetsCount();
		PresetsList GetPresetsList();
		bool IsMechUnused(int slotIndex);
		bool IsMechAvailableForSelection(int slotIndex);
		int SelectedSlot { get; }
		void SelectMechsPreset(int presetIndex);
		bool MatchIsConnected();
	}
}
