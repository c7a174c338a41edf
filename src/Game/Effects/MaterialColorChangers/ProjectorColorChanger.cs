/*
 * Drives the projector's _Color from four per-channel curves evaluated at the seconds since the
 * component was last enabled. Awake gives the projector its own copy of its material, so the
 * animation does not change other projectors using the original.
 */
using UnityEngine;

namespace Game.Effects.MaterialColorChangers
{
	public class ProjectorColorChanger : MonoBehaviour
	{
		[SerializeField] private Projector _projector;
		[SerializeField] private AnimationCurve _redCurve;
		[SerializeField] private AnimationCurve _greenCurve;
		[SerializeField] private AnimationCurve _blueCurve;
		[SerializeField] private AnimationCurve _alphaCurve;

		private int _colorID;
		private Material _material;
		private float _startTime;
		private Color _color = Color.white;

		private void Awake()
		{
			_colorID = Shader.PropertyToID("_Color");
			_material = new Material(_projector.material);
			_projector.material = _material;
		}

		private void OnEnable()
		{
			_startTime = Time.time;
		}

		private void Update()
		{
			var time = Time.time - _startTime;
			_color.r = _redCurve.Evaluate(time);
			_color.g = _greenCurve.Evaluate(time);
			_color.b = _blueCurve.Evaluate(time);
			_color.a = _alphaCurve.Evaluate(time);
			
			_material.SetColor(_colorID, _color);
		}
	}
}
