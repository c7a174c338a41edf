/*
 * Shows the current player's "EnergyShield" shield system as a main slider, a delayed slider that
 * catches up after a wait, and a number, and hides the widget when no shield is enabled.
 * ChangeActor follows PlayerActor.InstanceChangedEvent. It unhooks the old shield system, looks up
 * the new one, subscribes to its ShieldStateChanged and redraws through OnShieldStateChanged.
 * While the shield is active, each change queues a coroutine that moves the delayed slider after
 * _waitBeforeApply seconds. When the shield goes inactive, pending coroutines are stopped and both
 * sliders jump at once. Colors come from the scheme id the shield system reports, and the inactive
 * color is the active one at half alpha.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Actor;
using Game.Common;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

public class EnergyShieldUI : MonoBehaviour
{
	[SerializeField]
	private SliderFloatValueRange _sliderShield;
	[SerializeField]
	private Image _sliderShieldImage;
	[SerializeField]
	private SliderFloatValueRange _delayedSliderShield;
	[SerializeField]
	private Image _delayedSliderShieldImage;

	[SerializeField]
	private TextFloatValue _sliderText;

	[SerializeField]
	private float _waitBeforeApply;

	[SerializeField]
	private Image _glow;

	[SerializeField] private EnergyShieldColorsProvider _colors;

	private Game.Weapon.EnergyShieldSystem _shieldSystem;

	/// <summary>
	/// Holds the delayed-slider coroutines that are still waiting. Every one waits the same
	/// _waitBeforeApply, so they finish in the order they were queued, and each can remove itself
	/// from the head.
	/// </summary>
	private readonly Queue<Coroutine> _updateHpCoroutines = new Queue<Coroutine>();

	private Color _originalShieldColor;
	private Color _inactiveShieldColor;
	private const float InactiveAlpha = 0.5f;

	string EnergyShieldTag = "EnergyShield";

	private void Awake()
	{
		// Captures the slider color set on the component before any scheme replaces it. The
		// inactive color differs only in alpha, so (r,g,b,1) becomes (r,g,b,0.5).
		_inactiveShieldColor = _originalShieldColor = _sliderShieldImage.color;
		_inactiveShieldColor.a = InactiveAlpha;
	}

	private void Start()
	{
		PlayerActor.InstanceChangedEvent += ChangeActor;
		// The direct call covers a player that already existed before this component subscribed.
		ChangeActor(PlayerActor.instance);
	}

	private void OnDestroy()
	{
		if (_shieldSystem != null)
		{
			_shieldSystem.ShieldStateChanged -= OnShieldStateChanged;
			_shieldSystem = null;
			StopUpdateShieldCoroutines();
		}

		PlayerActor.InstanceChangedEvent -= ChangeActor;
	}

	private void ChangeActor(IActor actor)
	{
		if (_shieldSystem != null)
		{
			_shieldSystem.ShieldStateChanged -= OnShieldStateChanged;
			_shieldSystem = null;
			StopUpdateShieldCoroutines();
		}

		if (actor != null)
		{
			var shieldSystemsHolder = Iface.FindIface<Game.Weapon.IEnergyShieldOwner>(actor);
			_shieldSystem = shieldSystemsHolder.GetShieldSystem(EnergyShieldTag);

			if (_shieldSystem != null)
			{
				_shieldSystem.ShieldStateChanged += OnShieldStateChanged;
			}
		}

		// Runs even when no shield system was found, so the null branch hides the widget.
		OnShieldStateChanged(_shieldSystem);
	}

	private void OnShieldStateChanged(Game.Weapon.EnergyShieldSystem shieldSystem)
	{
		if(shieldSystem == null || shieldSystem.EnabledShieldsCount < 1) // shield system is not empty, but have no any shields
		{
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);
		SetupColors(shieldSystem.UiColorSheme);

		float shield = shieldSystem.Health;

		if (shieldSystem.IsShieldActive)
		{
			// Main slider
			_sliderShield.value = shield;
			_sliderShieldImage.color = _originalShieldColor;

			// Delay slider
			_delayedSliderShieldImage.enabled = true;
			StartUpdateShieldCoroutines(shield);
		}
		else
		{
			// Main slider
			_sliderShield.value = shield;
			_sliderShieldImage.color = _inactiveShieldColor;

			// Delay slider
			_delayedSliderShield.value = shield;
			_delayedSliderShieldImage.enabled = false;

			StopUpdateShieldCoroutines();
		}

		_sliderText.floatValue = shieldSystem.Hp;
	}

	private void StartUpdateShieldCoroutines(float value)
	{
		var coroutine = StartCoroutine(UpdateHpWithDelay(value));
		_updateHpCoroutines.Enqueue(coroutine);
	}

	private IEnumerator UpdateHpWithDelay(float value)
	{
		yield return new WaitForSeconds(_waitBeforeApply);
		_updateHpCoroutines.Dequeue(); // remove finished coroutine from the queue
		_delayedSliderShield.value = value;
	}

	private void StopUpdateShieldCoroutines()
	{
		// StopAllCoroutines cancels every coroutine on this component, so the queue is emptied to
		// match.
		StopAllCoroutines();

		if (_updateHpCoroutines != null)
		{
			_updateHpCoroutines.Clear();
		}
	}

	private void SetupColors(string colorSchemeId)
	{
		var color = _colors.SchemeById(colorSchemeId);
		// An unknown scheme id leaves the colors from the previous scheme, or the captured
		// originals, in place.
		if (color == null)
			return;

		_originalShieldColor = _inactiveShieldColor = color.Active;
		_inactiveShieldColor.a = InactiveAlpha;

		_delayedSliderShieldImage.color = color.Delay;
		_glow.color = color.Glow;
	}
}
