/*
 * The state and type of a spawn element, and events a spawn element model raises for selection,
 * type, actor and state changes.
 */
using BattleMechs.Client;
using Game.Core;
using System;
using UnityEngine;

public enum SpawnElementState
{
	None,
	Broken,
	InUse,
	ReadyForAction,
	ReadyForResurrection
}

public enum SpawnElementType
{
	SlotWithMech,
	EmptySlot,
	NoSlot
}

public interface ISpawnElementModel
{
	event Action<int> RobotSelectedEvent;

	event Action<SpawnElementType> TypeChanged;

	/// <summary>
	/// Handlers receive a MechDataWrapper for the element's actor.
	/// </summary>
	event Action<MechDataWrapper> ActorChanged;

	event Action<SpawnElementState> StateChanged;
}
