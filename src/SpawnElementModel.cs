/*
 * Holds one spawn slot's type, mech data and state, and raises change events that the slot views
 * follow. Setup pushes all three in the order type, actor, state. After that only the state
 * changes, and it is re-read from SpawnPanelUtilities whenever the resurrection currency or the
 * player actor changes. View clicks become RobotSelectedEvent with the slot index, but only in a
 * selectable state.
 */
using System;
using Game.Actor;
using Game.Core;
using Game.Mail;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;

public class SpawnElementModel : ISpawnElementModel, IDisposable
{
	public event Action<int> RobotSelectedEvent;
	public event Action<SpawnElementType> TypeChanged;
	public event Action<MechDataWrapper> ActorChanged;
	public event Action<SpawnElementState> StateChanged;

	private readonly SpawnElementView _spawnElementView;
	private readonly int _slot;
	private readonly IDisposable _currencyListener;

	private MechDataWrapper _wrapper;
	private SpawnElementType _type;
	private SpawnElementState _state;

	public SpawnElementModel(SpawnElementView spawnElementView, int slot)
	{
		_spawnElementView = spawnElementView;
		_slot = slot;

		_spawnElementView.ClickEvent += MarkSlotAsSelected;

		PlayerActor.InstanceChangedEvent += PlayerActorOnInstanceChangedEvent;
		// The subscription is disposed in Dispose, or together with the view.
		_currencyListener = MatchContext.ResurrectionService.OnResurrectionCurrencyCountChanged.MapListener(OnResurrectionCurrencyCountChanged)
			.DisposeWith(spawnElementView);
	}

	public void Setup(SpawnElementType spawnElementType, MechDataWrapper wrapper, SpawnElementState state = SpawnElementState.None)
	{
		_type = spawnElementType;
		_wrapper = wrapper;
		_state = state;
		
		TypeChanged.SafeInvoke(_type);
		ActorChanged.SafeInvoke(_wrapper);
		StateChanged.SafeInvoke(_state);
	}

	public void Dispose()
	{
		_spawnElementView.ClickEvent -= MarkSlotAsSelected;
		PlayerActor.InstanceChangedEvent -= PlayerActorOnInstanceChangedEvent;
		_currencyListener.Dispose();
	}

	private void SetState(SpawnElementState newState)
	{
		_state = newState;
		StateChanged.SafeInvoke(_state);
	}

	private void OnResurrectionCurrencyCountChanged(long token, long hard)
	{
		RefreshState();
	}

	private void PlayerActorOnInstanceChangedEvent(IActor actor)
	{
		RefreshState();
	}

	/// <summary>
	/// Empty slots keep their state. ReadyForAction results are dropped here, and SetState is
	/// reached only from this method, so a slot returns to ReadyForAction only through Setup.
	/// </summary>
	private void RefreshState()
	{
		if (_wrapper.IsEmpty)
		{
			return;
		}

		var state = SpawnPanelUtilities.GetSpawnElementStateByIndex(_slot);

		// skip state changes after slot was selected to prevent UI flickering
		if (state == SpawnElementState.ReadyForAction)
		{
			return;
		}
		
		SetState(state);
	}

	private void MarkSlotAsSelected()
	{
		// Broken, InUse and None slots ignore clicks.
		if (_state == SpawnElementState.ReadyForAction || _state == SpawnElementState.ReadyForResurrection)
		{
			RobotSelectedEvent.SafeInvoke(_slot);
		}
	}
}
