/*
 * Shows the energy shield of the player's locked target as two sliders, a current-health bar that
 * updates at once and a delayed bar that catches up after _waitBeforeApply. Subscriptions form a
 * chain: the player actor leads to its LockableTargetController, the target to its equipment
 * collection, and the target to its tagged EnergyShieldSystem. Each level detaches its old
 * handler, attaches to the new object, then calls the next level so the display refreshes. The
 * whole object is deactivated while the target has no enabled shield.
 */
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Game.Equipment;
using Game.UI;
using Game.Weapon;
using UnityEngine;

public class EnergyShieldTargetUI : MonoBehaviour
{
	[SerializeField]
	private SliderFloatValueRange _slider;

	[SerializeField]
	private Image _sliderImage;

	[SerializeField]
	private SliderFloatValueRange _delayedSlider;

	[SerializeField]
	private Image _delayedSliderImage;

	[SerializeField]
	private float _waitBeforeApply;

	[SerializeField]
	private EnergyShieldColorsProvider _colors;

	private TargetController _targetController;

	private IEquipmentSlotCollection _equip;

	/// <summary>
	/// Pending delayed-bar updates. Each coroutine dequeues one entry when it fires, and the queue
	/// is cleared whenever all coroutines are stopped.
	/// </summary>
	private readonly Queue<Coroutine> _updateHpCoroutines = new Queue<Coroutine>();

	[SerializeField]
	private string _shieldTag = "EnergyShield";

	private EnergyShieldSystem _shieldSystem;

	private Color _originalColor;
	private Color _inactiveColor;

	private const float InactiveAlpha = 0.5f;

	private void Awake()
	{
		// The inspector color is cached so an inactive shield can be drawn with the same color at
		// half alpha and restored later.
		_inactiveColor = _originalColor = _sliderImage.color;
		_inactiveColor.a = InactiveAlpha;
	}

	private void Start()
	{
		Game.Actor.PlayerActor.InstanceChangedEvent += PlayerActorChanged;
		PlayerActorChanged(Game.Actor.PlayerActor.instance);
	}

	private void OnDestroy()
	{
		Game.Actor.PlayerActor.InstanceChangedEvent -= PlayerActorChanged;
		// Passing null detaches the target, equipment and shield handlers down the whole chain.
		PlayerActorChanged(null);
	}

	private void PlayerActorChanged(Game.Actor.IActor actor)
	{
		StopUpdateHpCoroutines();
		if (_targetController != null)
		{
			_targetController.TargetChangedEvent -= ChangeTarget;
			_targetController = null;
		}

		if (actor != null)
		{
			// Only a LockableTargetController is tracked. Any other controller type gives null
			// here, which leads to a null target.
			_targetController = actor.FindIface<ITargetController>() as LockableTargetController;

			if (_targetController != null)
			{
				_targetController.TargetChangedEvent += ChangeTarget;
			}	
		}

		ChangeTarget(_targetController != null ? _targetController.target : null);
	}

	private void ChangeTarget(IAimTarget target)
	{
		if (_equip != null)
		{
			_equip.EquipmentChangedEvent -= ChangeEquipment;
			_equip = null;
		}

		if (target != null)
		{
			_equip = target.FindIface<IEquipmentSlotCollection>();

			if (_equip != null)
			{
				_equip.EquipmentChangedEvent += ChangeEquipment;
			}
		}

		// A change of equipment can add or remove the shield, so the shield lookup is rerun
		// through the same path as an equipment event.
		ChangeEquipment(null, null);
	}

	private void ChangeEquipment(CollectionChangeInfo<IEquipment> changeInfo, IEquipmentSlot slot)
	{
		if (_shieldSystem != null) {
			_shieldSystem.ShieldStateChanged -= OnShieldStateChanged;
			_shieldSystem = null;
		}

		if (_targetController != null && _targetController.target != null) {
			var shieldOwner = _targetController.target as Game.Actor.Actor;
			IEnergyShieldOwner energyShieldOwner = shieldOwner.FindIface<IEnergyShieldOwner>();
			_shieldSystem = energyShieldOwner != null ? energyShieldOwner.GetShieldSystem(_shieldTag) : null;
			if(_shieldSystem != null)
				_shieldSystem.ShieldStateChanged += OnShieldStateChanged;
		}

		OnShieldStateChanged(_shieldSystem);
	}

	private void OnShieldStateChanged(Game.Weapon.EnergyShieldSystem shieldSystem)
	{
		if (shieldSystem == null || shieldSystem.EnabledShieldsCount < 1)
		{
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);
		SetupColors(shieldSystem.UiColorSheme);
		_sliderImage.color = shieldSystem.IsShieldActive ? _originalColor : _inactiveColor;
		_slider.floatValue = shieldSystem.Health;
		// With a wait of 0.5 and health dropping from 100 to 60, the main slider shows 60 at once,
		// and the delayed slider keeps 100 until 0.5 s later.
		_updateHpCoroutines.Enqueue(StartCoroutine(UpdateHpValue(shieldSystem.Health, _waitBeforeApply)));
	}

	private IEnumerator UpdateHpValue(float value, float waitBeforeApply)
	{
		yield return new WaitForSeconds(waitBeforeApply);
		_updateHpCoroutines.Dequeue();
		_delayedSlider.floatValue = value;
	}

	private void StopUpdateHpCoroutines()
	{
		StopAllCoroutines();

		if (_updateHpCoroutines != null)
		{
			_updateHpCoroutines.Clear();
		}
	}

	private void SetupColors(string colorSchemeId)
	{
		var scheme = _colors.SchemeById(colorSchemeId);
		if (scheme == null) return;
		// A matching scheme replaces the cached active and inactive colors. An unknown id keeps
		// the previous colors.
		_originalColor = _inactiveColor = scheme.Active;
		_inactiveColor.a = InactiveAlpha;
		_delayedSliderImage.color = scheme.Delay;
	}
}
