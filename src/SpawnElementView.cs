/*
 * Slot container that shows exactly one of three child objects according to the slot type. It
 * forwards clicks, render cancelling and autospawn timer calls to the mech slot view, and Init
 * subscribes both itself and that mech view to the model.
 */
using System;
using Solvovel.App.Utils.DisposableManagement;
using Scripts.Utils;
using UnityEngine;

public class SpawnElementView : MonoBehaviour {
	public event Action ClickEvent;

	/// <summary>
	/// Slots without a mech never hold up the panel's render wait.
	/// </summary>
	public bool IsRenderFinished { get { return _type != SpawnElementType.SlotWithMech || _mechSlot.IsRenderFinished; } }

	[SerializeField] private SpawnElementMechSlotView _mechSlot;
	[SerializeField] private GameObject _emptySlot;
	[SerializeField] private GameObject _noSlot;

	private ISpawnElementModel _spawnElementModel;
	private SpawnElementType _type;

	public void Init(ISpawnElementModel spawnElementModel)
	{
		_spawnElementModel = spawnElementModel;
		_mechSlot.Init(_spawnElementModel);
		_spawnElementModel.TypeChanged += OnTypeChanged;
	}

	private void OnDestroy()
	{
		_spawnElementModel.TypeChanged -= OnTypeChanged;
		// Releases disposables tied to this view, such as the model's currency listener.
		this.DisposeBy();
	}

	public void CancelRendering()
	{
		_mechSlot.CancelRendering();
	}

	public void OnClick()
	{
		ClickEvent.SafeInvoke();
	}

	public void SetupAutospawnTimer(long autospawnAt)
	{
		_mechSlot.SetupAutospawnTimer(autospawnAt);
	}

	public void DisableAutospawnCoroutine()
	{
		_mechSlot.DisableAutoSpawn();
	}

	private void OnTypeChanged(SpawnElementType type)
	{
		_type = type;
		_mechSlot.gameObject.SetActive(_type == SpawnElementType.SlotWithMech);
		_emptySlot.gameObject.SetActive(_type == SpawnElementType.EmptySlot);
		_noSlot.gameObject.SetActive(_type == SpawnElementType.NoSlot);
	}
}
