/*
 * Shows damage-over-time heat as up to two glowing spots on a mech's material. Each DOT hit is
 * moved into the origin bone's local space and merged into a heat point within range, or else into
 * the cooler one; a point's xyz drifts toward new hits less as its heat in w rises. While any heat
 * remains, the component stays in the update queue. Each frame it cools both points, turns them
 * with the rotation bone's yaw and uploads them to the material, then leaves the queue once both
 * are cold. LOD changes gate the shader keyword, and Start needs the DOT controller and renderer
 * already bound.
 */
using UnityEngine;
using static Game.MechBinds;
using Game.Common;
using Game.LOD;

namespace Game.Damage
{
	public class MaterialHeatController : MonoBehaviour, IUpdatable, IMechBindsDependant
	{
		[Header("MechBinds section")]
		[SerializeField, Tooltip("If (null) try get MechBinds.DOTController value.")]
		DOTController _dotController;
		[SerializeField, Tooltip("If (null) try get MechBinds.BonePelvis value.")]
		Transform _originTransform;
		[SerializeField, Tooltip("If (null) try get MechBinds.BoneTower value.")]
		Transform _rotationTransform;
		[SerializeField, Tooltip("If (null) try get MechBinds.SkinnedMechRender value.")]
		Renderer _renderer;
		[SerializeField, Tooltip("If (null) try get MechBinds.LODController value.")]
		LODController _lodController;

		[SerializeField]
		float _coolingRate = 0.1f;
		[SerializeField]
		float _maxHeatPointDistanceToAttract = 1f;
		[SerializeField]
		float _minHeatPointAttraction = 0.1f;
		[SerializeField]
		Vector4 _heatColorAndAttenuation = new Vector4(1, 0.6f, 0.5f, 0.8f);
		/// <summary>
		/// Highest LOD index at which the heat keyword may stay on.
		/// </summary>
		[SerializeField]
		int _maxLOD = 4;
		// Point heat = DOT * _heatScale
		// if 1 DOT through full mech (~2,5m) == 0,4 per meter, 2.5m * 0.4 = 1 - acceptable heat, > 1 - too hot
		[SerializeField]
		float _heatScale = .17f;
		[SerializeField]
		float _maxPointHeat = 2.2f;

		/// <summary>
		/// True while either point holds heat; it decides whether the component is in the update
		/// queue.
		/// </summary>
		bool _hasHeat;
		bool _isHeatMatterialActive;
		bool _isHeatVisible;

		float _minPointAttractionFactor;
		/// <summary>
		/// xyz is a position in origin-bone local space and w is its heat, kept between 0 and
		/// _maxPointHeat.
		/// </summary>
		Vector4 _point0;
		Vector4 _point1;
		bool _isPointsRotating;
		Quaternion _prevRotation;

		Material _heatMaterial;

		public void UpdateBinds(MechBinds binds)
		{
			if (binds == null) return;

			if (_dotController == null)
				_dotController = binds.DOTController;

			if (_originTransform == null)
				_originTransform = binds.BonePelvis;

			if (_rotationTransform == null)
				_rotationTransform = binds.BoneTower;

			if (_renderer == null)
				_renderer = binds.SkinnedMechRender;

			if (_lodController == null)
				_lodController = binds.LODController;
		}

		void Awake()
		{
			MechBinds mechBinds = MechBinds.GetMechBinds(gameObject);
			UpdateBinds(mechBinds);
		}

		void Start()
		{
			_dotController.DOTValueAccumulatedEvent += OnDOTValueAccumulatedEvent;

			// Squared so it compares directly with sqrMagnitude: 1 m stays 1, and 2 m becomes 4.
			// Running Start again would square it a second time.
			_maxHeatPointDistanceToAttract *= _maxHeatPointDistanceToAttract;

			// Chosen so a point at full heat keeps _minHeatPointAttraction, since 1 - 2.2 × (0.9 /
			// 2.2) = 0.1, while a cold point jumps fully onto the hit.
			_minPointAttractionFactor = (1 - _minHeatPointAttraction) / _maxPointHeat;

			// Reading Renderer.material creates a per-renderer copy, so keyword and vector changes
			// stay on this mech.
			_heatMaterial = _renderer.material;
			_heatMaterial.SetVector("_HeatColorAndAttenuation", _heatColorAndAttenuation);

			_isPointsRotating = (_rotationTransform != null);

			if (_lodController != null)
			{
				_lodController.LODChangedEvent += OnLODChanged;
			}
		}

		void OnDestroy()
		{
			UpdateQueue.RemoveFromUpdateQueue(this);

			if (_dotController != null)
			{
				_dotController.DOTValueAccumulatedEvent -= OnDOTValueAccumulatedEvent;
			}
			_dotController = null;

			if (_lodController != null)
			{
				_lodController.LODChangedEvent -= OnLODChanged;
			}
			_lodController = null;

			_rotationTransform = null;
		}

		void OnLODChanged(int newLOD, int oldLOD, bool isVisible)
		{
			// Heat shows only while the mech is visible at an LOD index up to _maxLOD. Outside
			// that range the keyword goes off, but queued points keep cooling.
			if (isVisible && newLOD <= _maxLOD)
			{
				_isHeatVisible = true;
				if (_hasHeat && !_isHeatMatterialActive)
				{
					ActivateHeatMaterial();
				}
			}
			else
			{
				_isHeatVisible = false;
				if (_isHeatMatterialActive)
				{
					DeactivateHeatMaterial();
				}
			}
		}

		public void OnDOTValueAccumulatedEvent(float value, float accumulationDegree, ref Vector3 point)
		{
			// Point on mech in mech space
			Vector3 localPoint = _originTransform.InverseTransformPoint(point);
			// With the default scale of 0.17, a DOT value of 10 adds 1.7 heat.
			value *= _heatScale;

			Vector3 v = new Vector3(localPoint.x - _point0.x, localPoint.y - _point0.y, localPoint.z - _point0.z);
			// point0 is tested first, so a hit within range of both points joins point0.
			if (v.sqrMagnitude < _maxHeatPointDistanceToAttract)
			{
				HeatPoint(ref _point0, ref v, value);
			}
			else
			{
				Vector3 v2 = new Vector3(localPoint.x - _point1.x, localPoint.y - _point1.y, localPoint.z - _point1.z);
				if (v2.sqrMagnitude < _maxHeatPointDistanceToAttract)
				{
					HeatPoint(ref _point1, ref v2, value);
				}
				else if (_point0.w < _point1.w)
				{
					// Neither point is near, so the cooler one is pulled over; when both have
					// equal heat, point1 is used.
					HeatPoint(ref _point0, ref v, value);
				}
				else
				{
					HeatPoint(ref _point1, ref v2, value);
				}
			}

			// Only the first hit after full cooling enqueues, because DoUpdate clears _hasHeat
			// only when both points are cold.
			if (!_hasHeat)
			{
				_hasHeat = true;

				if (_isHeatVisible && !_isHeatMatterialActive)
				{
					ActivateHeatMaterial();
				}

				UpdateQueue.AddToUpdateQueue(this);
			}
		}

		void HeatPoint(ref Vector4 pointToHeat, ref Vector3 vectorFromPoint, float value)
		{
			// Attraction uses the heat before this hit: with w at 1.1 the factor is 1 - 1.1 ×
			// 0.409 ≈ 0.55, so the point moves 55% of the way toward the hit.
			float attractionFactor = 1 - (pointToHeat.w * _minPointAttractionFactor);
			pointToHeat.x += vectorFromPoint.x * attractionFactor;
			pointToHeat.y += vectorFromPoint.y * attractionFactor;
			pointToHeat.z += vectorFromPoint.z * attractionFactor;
			// Adds first, then clamps: 2.0 + 0.5 gives 2.5, which is stored as 2.2.
			if (_maxPointHeat < (pointToHeat.w += value))
			{
				pointToHeat.w = _maxPointHeat;
			}
		}

		void ActivateHeatMaterial()
		{
			_isHeatMatterialActive = true;
			_heatMaterial.EnableKeyword("_HEAT");
			_heatMaterial.SetVector("_HeatColorAndAttenuation", _heatColorAndAttenuation);

			if (_isPointsRotating)
			{
				// Sets the baseline so the first DoUpdate turns the points only by the yaw change
				// since activation.
				_prevRotation = _rotationTransform.localRotation;
			}
		}

		void DeactivateHeatMaterial()
		{
			_isHeatMatterialActive = false;
			_heatMaterial.DisableKeyword("_HEAT");
		}

		void UpdateHeatMaterial()
		{
			_heatMaterial.SetVector("_HeatPoint0", _point0);
			_heatMaterial.SetVector("_HeatPoint1", _point1);
		}

		IUpdatable IUpdatable.next { get; set; }

		IUpdatable IUpdatable.prev { get; set; }

		public void DoUpdate()
		{
			// Cooling is linear: at 0.1 per second, a point at 2.2 reaches zero in 22 s.
			float heatPerFrame = _coolingRate * Time.deltaTime;

			// Point0
			_hasHeat = false;
			// _hasHeat is rebuilt here and ends true if either point stays above zero.
			if ((_point0.w -= heatPerFrame) <= 0)
			{
				_point0.w = 0;
			}
			else
			{
				_hasHeat = true;
			}

			// Point1
			if ((_point1.w -= heatPerFrame) <= 0)
			{
				_point1.w = 0;
			}
			else
			{
				_hasHeat = true;
			}

			if (!_hasHeat)
			{
				if (_isHeatMatterialActive)
				{
					DeactivateHeatMaterial();
				}
				// Once both points are cold the component leaves the queue, and the next DOT hit
				// re-enqueues it through the _hasHeat check.
				UpdateQueue.RemoveFromUpdateQueue(this);
			}
			else if (_isHeatMatterialActive)
			{
				// Keep heat points from accumulation and moving with mech.
				if (_isPointsRotating)
				{
					// Quaternion from localRotation
					float pr_2y = _prevRotation.y * 2;
					// Only y and w are read, which treats the rotation as pure yaw: 1 - 2y² and
					// 2wy are the cosine and sine of its angle.
					float pr_leftDown = 1 - _prevRotation.y * pr_2y;
					float pr_leftUp = _prevRotation.w * pr_2y;
					// Becomes the baseline for the next frame.
					_prevRotation = _rotationTransform.localRotation;
					// Quaternion targeted to localRotation
					pr_2y = _prevRotation.y * 2;
					float rightDown = 1 - _prevRotation.y * pr_2y;
					float rightUp = _prevRotation.w * pr_2y;
					// Not fully correct rotation, but (at this scale) pretty enough.
					if (0 < _point0.w)
					{
						// Turns the point by the previous yaw, then back by the current yaw, so
						// the net turn is the yaw change since the last frame. z is computed from
						// the still-unchanged x before x is overwritten. Cold points are not
						// moved.
						float tempX = (pr_leftDown * _point0.x) - (pr_leftUp * _point0.z);
						_point0.z = (pr_leftDown * _point0.z) + (pr_leftUp * _point0.x);
						_point0.x = (rightDown * tempX) + (rightUp * _point0.z);
						_point0.z = (rightDown * _point0.z) - (rightUp * tempX);
					}
					if (0 < _point1.w)
					{
						float tempX = (pr_leftDown * _point1.x) - (pr_leftUp * _point1.z);
						_point1.z = (pr_leftDown * _point1.z) + (pr_leftUp * _point1.x);
						_point1.x = (rightDown * tempX) + (rightUp * _point1.z);
						_point1.z = (rightDown * _point1.z) - (rightUp * tempX);
					}
				}
				// Points upload only while the material is active, and the w heat values go along
				// with the positions.
				UpdateHeatMaterial();
			}
		}
	}
}
