/*
 * Tints a shared material by a charge value that climbs toward _maxCharge and then falls back
 * toward _minCharge during one timed activation. Awake gives every non-null renderer the same
 * material instance, switched to _shader, and then disables the component. SetActive(true,
 * duration) re-enables it, plays the particle systems and sets the end and cooling-start times.
 * Update moves the charge and pushes the color each frame until the end time, and then
 * SetActive(false) resets the charge.
 */
using System;
using UnityEngine;

public class EffectCharge : MonoBehaviour
{
	[SerializeField]
	string _colorModifierShaderPropertyName = "_ColorModifier";
	[SerializeField]
	Color _color;
	[SerializeField]
	float _chargeColorMultiplier = 1f;
	[SerializeField]
	int _minCharge = 1, _maxCharge = 20;
	[SerializeField]
	float _coolingTime = 3f;
	[SerializeField]
	float _heatingSpeed = 1f;
	[SerializeField]
	float _coolingSpeed = 0.33f;
	[SerializeField]
	MeshRenderer[] _renderers;
	[SerializeField]
	ParticleSystem[] _chargeAnimations;
	[SerializeField]
	Shader _shader;
	float _currentCharge;
	float _targetCharge;
	float _startCoolingTime;
	float _endTime;
	int _colorModifierID;
	Material _material;

	delegate float Function(float t);

	void Awake()
	{
		for (int i = 0; i < _renderers.Length; i++)
		{
			var renderer = _renderers[i];
			if (renderer != null)
			{
				// The property ID is cached only once a non-null renderer is found.
				_colorModifierID = Shader.PropertyToID(_colorModifierShaderPropertyName);
				// Reading renderer.material creates a per-renderer copy; that copy is then set as
				// sharedMaterial on the remaining renderers so a single SetVector tints them all.
				_material = renderer.material;
				_material.shader = _shader;
				renderer.sharedMaterial = _material;
				// Skips the renderer just handled; the inner loop finishes the array and the break
				// below ends the outer loop.
				i++;
				for (; i < _renderers.Length; i++)
				{
					renderer = _renderers[i];
					if (renderer != null)
						renderer.sharedMaterial = _material;
				}

				_targetCharge = _minCharge;
				_currentCharge = _minCharge;
				SetMaterialChargeValue(_currentCharge);
				break;
			}
		}
		// Kept off so Update does nothing until SetActive(true) is called.
		enabled = false;
	}

	void OnDestroy()
	{
		this._material = null;
		this._renderers = null;
		this._shader = null;
		this._chargeAnimations = null;
		this._colorModifierShaderPropertyName = null;
	}

	void Update()
	{
		if (!enabled)
			return;

		UpdateTargetChargeValue();
		SetMaterialChargeValue(_currentCharge);

		if (Time.realtimeSinceStartup > _endTime)
			SetActive(false);
	}

	public void SetActive(bool active, float duration = 1f)
	{
		enabled = active;
		SetAnimationsState(active);
		if (!active)
		{
			_currentCharge = _minCharge;
			SetMaterialChargeValue(_currentCharge);
		}
		else
		{
			_endTime = Time.realtimeSinceStartup + duration;
			// Cooling starts _coolingTime before the end; e.g. duration 5 and cooling 3 heat for 2
			// s then cool for 3 s, while a duration under 3 cools from the start.
			_startCoolingTime = Time.realtimeSinceStartup + duration - _coolingTime;
		}
	}

	void UpdateTargetChargeValue()
	{
		// _startCoolingTime is set from realtimeSinceStartup and compared with it here.
		if (Time.realtimeSinceStartup > _startCoolingTime)
		{
			_targetCharge = _minCharge;
			// Lerp with factor speed*smoothDeltaTime gives an exponential approach; e.g. 0.33*0.02
			// moves about 0.66% of the remaining gap per frame.
			_currentCharge = Mathf.Lerp(_currentCharge, _targetCharge, _coolingSpeed * Time.smoothDeltaTime);
		}
		else
		{
			_targetCharge = _maxCharge;
			_currentCharge = Mathf.Lerp(_currentCharge, _targetCharge, _heatingSpeed * Time.smoothDeltaTime);
		}
	}

	void SetMaterialChargeValue(float chargeValue)
	{
		var val = chargeValue * _chargeColorMultiplier;
		// Alpha stays 1; e.g. charge 20, multiplier 1 and red 0.5 give x = 10.
		_material.SetVector(_colorModifierID, new Vector4(val * _color.r, val * _color.g, val * _color.b, 1));
	}

	void SetAnimationsState(bool state)
	{
		for (int i = 0; i < _chargeAnimations.Length; i++)
		{
			var chargeAnimation = _chargeAnimations[i];
            // Particle systems under inactive objects are neither played nor stopped.
            if (chargeAnimation != null && chargeAnimation.gameObject.activeInHierarchy)
            {
                if (state)
                    chargeAnimation.Play(true);
                else
                    chargeAnimation.Stop(true);
            }
		}
	}
}
