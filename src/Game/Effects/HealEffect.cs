/*
 * Shows a shader heal effect on a mech's skinned mesh for _length seconds after each heal.
 * UpdateBinds finds the renderer, the Mech on BaseRoot and its damage controller, and subscribes
 * OnHealed, which resets the remaining time and enables the component. OnEnable turns on the _HEAL
 * keyword and sets the height and the curve's starting line position; Update moves the line along
 * the curve by the time since enable until the time runs out, and disabling turns the keyword off.
 * Without binds the component disables itself on enable.
 */
using static Game.MechBinds;
using Game.Common;
using Game.Core;
using Game.Damage;
using Game.Match;
using UnityEngine;

namespace Game.Effects
{
	public class HealEffect : MonoBehaviour, IMechBindsDependant
	{
		private const string ShaderFeatureName = "_HEAL";
		private const string HeightProperty = "_Height";
		private const string PositionLineProperty = "_HealLinePosition";

		[SerializeField] private float _length;
		[SerializeField] private float _heightMuiltiplier;
		[SerializeField] private AnimationCurve _linePosition;

		private SkinnedMeshRenderer _renderer;
		private Material _material;
		private Mech _mech;
		private IDamageController _damageController;
		private int _heightID;
		private int _positionID;

		private float _startTime;
		private float _remainingTime;

		public void UpdateBinds(Game.MechBinds binds)
		{
			_renderer = binds.SkinnedMechRender;
			if (_renderer == null)
				return;

			var baseRoot = binds.BaseRoot;
			if (baseRoot == null)
				return;

			_mech = baseRoot.GetComponent<Mech>();
			if (_mech == null)
				return;

			_damageController = Iface.FindIface<IDamageController>(_mech);
			if (_damageController != null)
				_damageController.Healed += OnHealed;
		}

		private void Awake()
		{
			_heightID = Shader.PropertyToID(HeightProperty);
			_positionID = Shader.PropertyToID(PositionLineProperty);
		}

		private void OnEnable()
		{
			if (_renderer == null || _mech == null)
			{
				enabled = false;
				return;
			}

			// Renderer.material gives this renderer its own material instance, so the keyword and
			// values do not reach other renderers sharing the asset.
			_material = _renderer.material;
			if (_material == null)
			{
				enabled = false;
				return;
			}

			float lowest;
			float highest;
			_mech.GetVerticalOffsets(out lowest, out highest);

			_startTime = Time.time;
			_remainingTime = _length;

			_material.EnableKeyword(ShaderFeatureName);
			_material.SetFloat(_heightID, lowest * _heightMuiltiplier);
			_material.SetFloat(_positionID, _linePosition.Evaluate(0.0f));
		}

		private void Update()
		{
			// The time is checked before it is decreased, so the frame that takes it below zero
			// still moves the line once more.
			if (_remainingTime < 0.0f)
			{
				enabled = false;
				return;
			}

			_remainingTime -= Time.deltaTime;
			_material.SetFloat(_positionID, _linePosition.Evaluate(Time.time - _startTime));
		}

		private void OnDisable()
		{
			if (_material != null)
				_material.DisableKeyword(ShaderFeatureName);
		}

		private void OnDestroy()
		{
			if (_damageController != null)
				_damageController.Healed -= OnHealed;
		}

		private void OnHealed(IDamageController damageController, DamageInfo healInfo)
		{
			// A heal while already enabled only restores the time; OnEnable does not run again, so
			// _startTime and the curve's progress are not reset.
			_remainingTime = _length;
			enabled = true;
		}
	}
}
