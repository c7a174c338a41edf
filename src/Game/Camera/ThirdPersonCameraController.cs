/*
 * Keeps a third-person camera rig following a bound transform, turning it by yaw and pitch from
 * drag input and easing between State presets that set offset, field of view and follow speed.
 * Awake caches the transforms and registers the controller as CameraController.instance. Start
 * sets up the camera directions, applies the start state, binds, and only then joins UpdateQueue,
 * which calls DoUpdate. Assigning currentState only records the change; the next DoUpdate runs the
 * Deactivate, Activate and transition steps. The private _internalStateMask flags decide which
 * easing steps DoUpdate runs, and each step clears its own flag once its gap is small enough.
 */
using UnityEngine;
using Game.UI;
using Game.Common;
using Game.Utils;

namespace Game.Camera
{
	public class ThirdPersonCameraController : MonoBehaviour, ICameraController, IDraggable, IUpdatable, IStartable
	{
		/// <summary>
		/// A serializable preset that StartTransition reads to set new targets; subclasses can
		/// react in Activate and Deactivate.
		/// </summary>
		[System.Serializable]
		public class State
		{
			public float positionLerpFactor			= 15f;
			/// <summary>
			/// Per-second rate at which the remaining field-of-view and follow-speed gaps shrink,
			/// also used to ease the camera's local offset; transitionLerpAccel is added to it each
			/// second.
			/// </summary>
			public float transitionLerpFactor		= 1.5f;
			public float transitionLerpAccel;
			public float fov						= 60f;
			/// <summary>
			/// StartTransition divides by this vector's length to get the camera direction, so it
			/// is expected to be nonzero.
			/// </summary>
			public Vector3 cameraOffset;
			public Vector2 dragScale				= new Vector2(1f, 1f);

			public virtual void Init(ThirdPersonCameraController controller)
			{
				// Adds the camera child's current local position, so the serialized offset is
				// relative to where the camera starts; calling Init twice adds it twice.
				cameraOffset += controller.cameraTransform.localPosition;
			}

			public virtual void Activate(ThirdPersonCameraController controller)
			{
			}

			public virtual void Deactivate(ThirdPersonCameraController controller)
			{
			}

			/// <summary>
			/// Gives subclasses write access to stateMask, whose setter is private.
			/// </summary>
			protected static void SetStateMask(ThirdPersonCameraController controller, int value)
			{
				controller.stateMask = value;
			}
		}

		#region Start

		#region Constants
		/// <summary>
		/// Thresholds are compared against squared deltas: 2 here means about 1.41 degrees, and the
		/// damping start threshold of 0.1 means about 0.32 degrees.
		/// </summary>
		private const float SqAngleThreshold = 2f;
		private const float SqStartDampAngleThreshold	= SqAngleThreshold * 0.05f; //damping threshold
		private const float SqFOVThreshold = 0.2f;
		private const float SqCameraOffsetThreshold	= 0.025f;
		private const float SqPositionLerpFactorThreshold = 0.025f;
		#endregion

		#region Awake
		private void Awake()
		{
			// Stores the component transform in the property that hides the inherited one.
			this.transform = base.transform;
			_pitchRotation = Math.RotationAroundX(_pitch);
			// The camera is a child, so the rig turns as a whole while the camera's own local
			// position and rotation are eased separately.
			this.camera = GetComponentInChildren<UnityEngine.Camera>();
			this.cameraTransform = camera.transform;
			CameraController.instance = this;
		}
		#endregion

		#region Start
		// The state the camera starts in.
		[SerializeField] private State _startState;

		public virtual void Start()
		{
			// Skips setup when the controller is already queued, so setup runs once per queue
			// entry.
			if(!UpdateQueue.IsUpdating(this))
			{
				// InitCamera must run before binding, because SetupCamera and mirroring use the
				// directions it captures.
				InitCamera();
				_startState.Init(this);
				SetStartState(_startState);
				// Runs the setter so a serialized or null bind is applied; either branch leaves
				// _bindTransform non-null.
				this.bindTransform = _bindTransform;
				// Queued last so DoUpdate never runs before the state and bind exist.
				UpdateQueue.AddToUpdateQueue(this);
			}
		}
		#endregion

		#region OnEnable
		protected virtual void OnEnable()
		{
			// Before Start the bind is null, so re-enabling rejoins the queue only after setup has
			// happened.
			if(_bindTransform != null)
			{
				UpdateQueue.AddToUpdateQueue(this);
			}
		}
		#endregion

		#region OnDisable
		protected virtual void OnDisable()
		{
			UpdateQueue.RemoveFromUpdateQueue(this);
		}
		#endregion

		#region OnDestroy
		protected virtual void OnDestroy()
		{
			// The object cast compares references directly; the instance is cleared only if no
			// other controller has replaced it.
			if((object)CameraController.instance == this)
			{
				CameraController.instance = null;
			}
		}
		#endregion

		#endregion

		#region Bind
		private Transform _bindTransform;
		private Vector3 _currentBindOffset;
		public Transform bindTransform
		{
			get { return _bindTransform; }
			set
			{
				// A real target snaps the rig to it at once, with no easing, and resets mirroring
				// through SetupCamera.
				if(value != null)
				{
					_bindTransform = value;
					_currentBindOffset = _bindOffset;
					this.transform.position = value.position + _currentBindOffset;
					UpdateRotation();

					SetupCamera();
				}
				else
				{
					// With no target the rig targets its own position with zero offset, so it does
					// not follow anything.
					_bindTransform = this.transform;
					_currentBindOffset = Vector3.zero;
				}
			}
		}

		[SerializeField] private Vector3 _bindOffset;
		public Vector3 bindOffset
		{
			get { return _bindOffset; }
			set
			{
				_bindOffset = value;

				// Before binding, the new offset is only stored and is applied when bindTransform
				// is set.
				if(_bindTransform != null)
				{
					_currentBindOffset = _bindOffset;
				}
			}
		}
		#endregion

		/// <summary>
		/// Activates directly rather than through CheckState, so no previous state is deactivated.
		/// </summary>
		protected void SetStartState(State value)
		{
			_currentState = value;
			value.Activate(this);
			StartTransition(value);
		}

		#region State
		private State _prevState;
		private State _currentState;
		public State currentState
		{
			get { return _currentState; }
			set
			{
				// Only the first assignment between updates is recorded: setting A to B to C
				// within one frame gives Deactivate(A) and Activate(C), and setting back to A
				// gives no transition.
				if(_prevState == null)
				{
					_prevState = _currentState;
				}
				_currentState = value;
			}
		}

		private void CheckState()
		{
			if(_prevState != null)
			{
				if(_prevState != _currentState)
				{
					_prevState.Deactivate(this);
					_currentState.Activate(this);
					StartTransition(_currentState);
				}
				_prevState = null;
			}
		}

		private void StartTransition(State state)
		{
			_transitionLerpFactor				= state.transitionLerpFactor;
			_transitionLerpAccel				= state.transitionLerpAccel;
			SetTargetPositionLerpFactor(state);
			SetTargetFOV(state);

			Vector3 cameraOffset					= state.cameraOffset;

			_targetDistanceToCamera				= cameraOffset.magnitude;
			_targetLocalDirectionToCamera		= cameraOffset / _targetDistanceToCamera;
			// Rotates the new local direction by the rig's current rotation to give the world
			// direction used by the collision cast.
			_targetDirectionToCamera			= this.transform.localRotation * _targetLocalDirectionToCamera;

			// Tells UpdatePosition to compute a new camera-local target on the next frame.
			_internalStateMask					|= InternalStateMask.UpdateCameraTargetPosition;

			_dragSensitivity					= state.dragScale;
		}
		#endregion

		#region Yaw & Pitch
		#region Yaw
		private float _yaw;
		public float yaw
		{
			get { return _yaw; }
			set 
			{
				_yaw = value;
			}
		}

		[SerializeField] private float _yawDamping	= 5f;
		/// <summary>
		/// Multiplies the damping rate each frame while the remaining gap is large, so the turn
		/// speeds up.
		/// </summary>
		[SerializeField] private float _yawDamping2	= YawDamping2Default;
		private const float YawDamping2Default		= 1.25f;
		private float _deltaYaw;
		private float _currentYawDamping;

		public void DampYawTo(float value)
		{
			_deltaYaw = value - _yaw;
			// Starts damping only if the gap exceeds about 0.32 degrees; if damping is already
			// running, only the remaining delta is replaced.
			if(SqStartDampAngleThreshold < (_deltaYaw * _deltaYaw) && (_internalStateMask & InternalStateMask.UpdateYaw) == 0)
			{
				_currentYawDamping = _yawDamping;
				_internalStateMask |= InternalStateMask.UpdateYaw;
			}
		}

		private Quaternion _yawRotation;
		public Quaternion yawRotation
		{
			get { return _yawRotation; }
		}
		#endregion

		#region Pitch
		private float _pitch;
		public float pitch
		{
			get { return _pitch; }
			set
			{
				_pitch = value;
			}
		}

		[SerializeField] private float _pitchDamping = 5f;
		[SerializeField] private float _pitchDamping2 = PitchDamping2Default;
		private const float PitchDamping2Default	= 1.25f;
		private float _deltaPitch;
		private float _currentPitchDamping;
		public void DampPitchTo(float value)
		{
			_deltaPitch = value - _pitch;
			if(SqStartDampAngleThreshold < (_deltaPitch * _deltaPitch) && (_internalStateMask & InternalStateMask.UpdatePitch) == 0)
			{
				_currentPitchDamping = _pitchDamping;
				_internalStateMask |= InternalStateMask.UpdatePitch;
			}
		}

		private Quaternion _pitchRotation;
		public Quaternion pitchRotation
		{
			get { return _pitchRotation; }
		}
		#endregion

		private Vector2 _dragSensitivity;

		/// <summary>
		/// Drag changes yaw and pitch directly; a running damp keeps adding its remaining delta on
		/// top.
		/// </summary>
		public void OnDrag(Vector2 delta)
		{
			yaw		= Math.NormalizeAngle(_yaw		+ delta.x * _dragSensitivity.x);
			pitch	= Math.NormalizeAngle(_pitch	+ delta.y * _dragSensitivity.y);
		}

		/// <summary>
		/// Each set flag makes DoUpdate run the matching easing step; UpdateCameraTargetPosition
		/// instead asks UpdatePosition to compute a new camera target.
		/// </summary>
		[System.Flags]
		private enum InternalStateMask
		{
			UpdateYaw						= 0x01,
			UpdatePitch						= 0x02,
			UpdateFOV						= 0x10,
			UpdateCameraOffset				= 0x20,
			UpdateCameraRotation			= 0x40,
			UpdateCameraTargetPosition		= 0x80,
			UpdatePositionLerpFactor		= 0x100,
		}
		private InternalStateMask _internalStateMask;

		/// <summary>
		/// With rate 5 and dt 0.02 a 10-degree gap moves 1 degree, leaving 9; since 81 &gt; 2 the
		/// rate grows to 6.25. The step stops once the gap is within about 1.41 degrees, leaving
		/// that remainder unapplied, and snaps the whole gap when rate × dt reaches 1.
		/// </summary>
		private void UpdateYaw(float dt)
		{
			float dampedVal		= _currentYawDamping * dt;
			if(dampedVal < 1f)
			{
				float yawDelta	= _deltaYaw * dampedVal;
				_yaw			+= yawDelta;
				_deltaYaw		-= yawDelta;

				if(SqAngleThreshold < (_deltaYaw * _deltaYaw))
				{
					_currentYawDamping	*= _yawDamping2;
					return;
				}
			}
			else
			{
				_yaw += _deltaYaw;
			}

			_internalStateMask &= ~InternalStateMask.UpdateYaw;
		}

		/// <summary>
		/// Same scheme as UpdateYaw, applied to pitch.
		/// </summary>
		private void UpdatePitch(float dt)
		{
			float dampedVal		= _currentPitchDamping * dt;
			if(dampedVal < 1f)
			{
				float pitchDelta	= _deltaPitch * dampedVal;
				_pitch				+= pitchDelta;
				_deltaPitch			-= pitchDelta;

				if(SqAngleThreshold < (_deltaPitch * _deltaPitch))
				{
					_currentPitchDamping	*= _pitchDamping2;
					return;
				}
			}
			else
			{
				_pitch += _deltaPitch;
			}

			_internalStateMask &= ~InternalStateMask.UpdatePitch;
		}

		private void UpdateRotation()
		{
			_yawRotation						= Quaternion.Euler(0f, _yaw, 0f);
			_pitchRotation						= Quaternion.Euler(_pitch, 0f, 0f);
			// Set on every call, so a subscribed listener hears about the rotation every frame.
			_cameraChangeMask					|= UpdateReason.Rotation;

			// Yaw is applied first, then pitch within the yawed frame; the collision direction is
			// re-aimed to match.
			Quaternion rotation = _yawRotation * _pitchRotation;
			_targetDirectionToCamera			= rotation * _targetLocalDirectionToCamera;

			this.transform.localRotation		= rotation;
		}
		#endregion

		#region FOV
		private void SetTargetFOV(State state)
		{
			_deltaCameraFOV						= state.fov - camera.fieldOfView;
			// Eases only if the gap exceeds about 0.45 degrees; otherwise the field of view stays
			// where it is.
			if(SqFOVThreshold < (_deltaCameraFOV * _deltaCameraFOV))
			{
				_targetCameraFOV				= state.fov;
				_internalStateMask				|= InternalStateMask.UpdateFOV;
			}
			else //Skip fov lerp if state fov is closed enough to current fov
			{
				_internalStateMask				&= ~InternalStateMask.UpdateFOV;
			}
		}

		private float _deltaCameraFOV;
		private float _transitionLerpFactor;
		private float _transitionLerpAccel;
		private float _targetCameraFOV;
		/// <summary>
		/// The delta shrinks by the shared factor each frame, e.g. 60 to 80 with factor 0.97 gives
		/// delta 19.4 and FOV 60.6; it stops when delta is under about 0.16, without snapping
		/// exactly to the target.
		/// </summary>
		private void UpdateFOV(float lerpFactor)
		{
			_deltaCameraFOV						*= lerpFactor;
			camera.fieldOfView					= _targetCameraFOV - _deltaCameraFOV;

			if((_deltaCameraFOV * _deltaCameraFOV) < 0.025f)
			{
				_internalStateMask				&= ~InternalStateMask.UpdateFOV;
			}
		}
		#endregion

		#region PositionLerpFactor
		private void SetTargetPositionLerpFactor(State state)
		{
			_deltaPositionLerpFactor				= state.positionLerpFactor - _positionLerpFactor;
			if(SqPositionLerpFactorThreshold < (_deltaPositionLerpFactor * _deltaPositionLerpFactor))
			{
				_targetPositionLerpFactor			= state.positionLerpFactor;
				_internalStateMask					|= InternalStateMask.UpdatePositionLerpFactor;
			}
			else //Skip lerp if current position lerp factor is close enough to target factor
			{
				_internalStateMask					&= ~InternalStateMask.UpdatePositionLerpFactor;
			}
		}

		private float _deltaPositionLerpFactor;
		private float _targetPositionLerpFactor;
		[SerializeField] private float _positionLerpFactor;
		/// <summary>
		/// Same scheme as UpdateFOV, applied to the rig's follow rate.
		/// </summary>
		private void UpdatePositionLerpFactor(float lerpFactor)
		{
			_deltaPositionLerpFactor				*= lerpFactor;
			_positionLerpFactor						= _targetPositionLerpFactor - _deltaPositionLerpFactor;

			if((_deltaPositionLerpFactor * _deltaPositionLerpFactor) < SqPositionLerpFactorThreshold)
			{
				_internalStateMask					&= ~InternalStateMask.UpdatePositionLerpFactor;
			}
		}
		#endregion

		#region Position
		private void UpdatePosition(float dt)
		{
			Vector3 position						= _bindTransform.position + _currentBindOffset;
			Vector3 currentPosition					= transform.localPosition;

			// Moves the rig a fraction of the gap each frame, e.g. 15 × 0.02 = 0.3 of the way.
			float lerpValue							= _positionLerpFactor * dt;
			currentPosition.x						+= (position.x - currentPosition.x) * lerpValue;
			currentPosition.y						+= (position.y - currentPosition.y) * lerpValue;
			currentPosition.z						+= (position.z - currentPosition.z) * lerpValue;
			transform.localPosition					= currentPosition;

			if(_cameraCollisionLayerMask.value != 0)
			{
				// The sphere cast starts 0.175 above the rig and runs along the direction to the
				// camera for the full target distance.
				currentPosition.y					+= 0.175f;
				RaycastHit hit;
				if(Physics.SphereCast(currentPosition, CameraCollisionCastRadius, _targetDirectionToCamera, out hit, _targetDistanceToCamera, _cameraCollisionLayerMask.value))
				{
					Vector3 bounceOffset			= _currentState.cameraOffset;
					bounceOffset.x					*= _currentCameraLocalXFactor;
					if(hit.distance < _minDistanceToCamera)
					{
						hit.distance				= _minDistanceToCamera;
					}

					// Pulls the camera forward by the blocked length, e.g. distance 4 and hit 1.5
					// move it 2.5; the minimum of 0.5 caps the pull at 3.5.
					SetCameraTargetLocalPosition(bounceOffset + _currentCameraLocalDirection * (_targetDistanceToCamera - hit.distance), _bounceCameraLerpFactor, _bounceCameraLerpAccel);
					// Set so that, once nothing is hit, the normal offset is restored on a later
					// frame.
					_internalStateMask				|= InternalStateMask.UpdateCameraTargetPosition;
					return;
				}
			}

			if((_internalStateMask & InternalStateMask.UpdateCameraTargetPosition) != 0)
			{
				_internalStateMask					&= ~InternalStateMask.UpdateCameraTargetPosition;
				Vector3 targetOffset				= _currentState.cameraOffset;
				targetOffset.x						*= _currentCameraLocalXFactor;
				SetCameraTargetLocalPosition(targetOffset, _currentState.transitionLerpFactor, _currentState.transitionLerpAccel);
			}
		}

		[SerializeField] private LayerMask _cameraCollisionLayerMask;
		private const float CameraCollisionCastRadius = 0.35f;
		[SerializeField] private float	_bounceCameraLerpAccel;
		private float _cameraLocalPositionLerpFactor;
		private float _cameraLocalPositionLerpAccel;
		private float _sqDeltaCameraLocalPosition;
		private Vector3 _deltaCameraLocalPosition;
		private Vector3 _targetCameraLocalPosition;
		private Vector3 _targetLocalDirectionToCamera;
		private Vector3 _targetDirectionToCamera;
		private float _targetDistanceToCamera;
		private void SetCameraTargetLocalPosition(Vector3 value, float lerpFactor, float lerpAccel)
		{
			// Stores the gap from the camera's current position; a gap under about 0.16 units
			// cancels easing and leaves the camera where it is.
			_deltaCameraLocalPosition						= value - cameraTransform.localPosition;
			_targetCameraLocalPosition						= value;
			_sqDeltaCameraLocalPosition						= _deltaCameraLocalPosition.sqrMagnitude;

			if(SqCameraOffsetThreshold < _sqDeltaCameraLocalPosition)
			{
				_cameraLocalPositionLerpFactor				= lerpFactor;
				_cameraLocalPositionLerpAccel				= lerpAccel;
				_internalStateMask							|= InternalStateMask.UpdateCameraOffset;
			}
			else
			{
				_internalStateMask							&= ~InternalStateMask.UpdateCameraOffset;
			}
		}

		private void UpdateCameraOffset(float dt)
		{
			_cameraChangeMask				|= UpdateReason.Position;

			// Each frame the gap is scaled by 1 − rate × dt; a factor of zero or less snaps to the
			// target.
			float lerpValue					= 1f - (_cameraLocalPositionLerpFactor * dt);
			if(0f < lerpValue)
			{
				_deltaCameraLocalPosition		*= lerpValue;
				_sqDeltaCameraLocalPosition			*= lerpValue;

				cameraTransform.localPosition	= _targetCameraLocalPosition - _deltaCameraLocalPosition;
				if(SqCameraOffsetThreshold < _sqDeltaCameraLocalPosition)
				{
					// The rate changes by the acceleration each second; easing ends when it
					// reaches zero or less or when the gap is small enough.
					if(0f < (_cameraLocalPositionLerpFactor += _cameraLocalPositionLerpAccel * dt))
					{
						return;
					}
				}
			}
			else
			{
				cameraTransform.localPosition	= _targetCameraLocalPosition;
			}
			_internalStateMask					&= ~InternalStateMask.UpdateCameraOffset;
		}
		#endregion

		#region Mirror
		public bool isCameraMirrored
		{
			// The sign of the x factor holds the mirror side; SetupCamera sets it to 1.
			get { return 0f > _currentCameraLocalXFactor; }
			set
			{
				if(value)
				{
					if(0f > _currentCameraLocalXFactor)
					{
						return;
					}

					_updateCameraToRotation		= _cameraMirroredLocalRotation;
					_currentCameraLocalDirection= _cameraMirroredLocalDirection;
					_currentCameraLocalXFactor	= -1f;
				}
				else
				{
					if(0f < _currentCameraLocalXFactor)
					{
						return;
					}

					_updateCameraToRotation		= _cameraNormalLocalRotation;
					_currentCameraLocalDirection= _cameraNormalLocalDirection;
					_currentCameraLocalXFactor	= 1f;
				}

				// Sets a new camera target whose x offset has the flipped sign.
				_internalStateMask					|= InternalStateMask.UpdateCameraTargetPosition;

				_updateCameraFromRotation			= cameraTransform.localRotation;
				float lerpValue						= Mathf.Abs(Quaternion.Angle(_updateCameraFromRotation, _updateCameraToRotation));
				// A gap under one degree skips the turn animation.
				if (lerpValue < 1f)
				{
					// skip rotation update if already rotated
					_internalStateMask				&= ~InternalStateMask.UpdateCameraRotation;
				}
				else
				{
					_internalStateMask				|= InternalStateMask.UpdateCameraRotation;
					_updateCameraRotationProgress	= 0f;
					_updateCameraRotationLerpFactor	= _mirrorCameraLerpFactor;
				}
			}
		}

		private void UpdateCameraRotation(float dt)
		{
			_cameraChangeMask						|= UpdateReason.Rotation;

			float updateValue						= _updateCameraRotationLerpFactor * dt;
			if(updateValue < 1f)
			{
				// Progress closes part of the remaining gap each frame, while the rate is
				// divided by _mirrorCameraLerpFactor2 (0.95 by default), so the turn speeds
				// up. It ends when less than 1% remains.
				_updateCameraRotationProgress		+= (1f - _updateCameraRotationProgress) * updateValue;
				cameraTransform.localRotation		= Quaternion.Lerp(_updateCameraFromRotation, _updateCameraToRotation, _updateCameraRotationProgress);
				float remainingProgress				= 1f - _updateCameraRotationProgress;
				if(0.01f < remainingProgress)
				{
					_updateCameraRotationLerpFactor	/= _mirrorCameraLerpFactor2;
					return;
				}
			}
			else
			{
				// A large frame step snaps straight to the target rotation.
				cameraTransform.localRotation		= _updateCameraToRotation;
			}

			_internalStateMask						&= ~InternalStateMask.UpdateCameraRotation;
		}

		[SerializeField] private float _bounceCameraLerpFactor = 6f;
		[SerializeField] private float _mirrorCameraLerpFactor = 0.6f;
		[SerializeField] private float _mirrorCameraLerpFactor2= 0.95f;
		[SerializeField] private float _minDistanceToCamera	= 0.5f;
		private float _updateCameraRotationProgress;
		private float _updateCameraRotationLerpFactor;
		private Quaternion _updateCameraFromRotation;
		private Quaternion _updateCameraToRotation;
		private Quaternion _cameraMirroredLocalRotation;
		private Quaternion _cameraNormalLocalRotation;
		private Vector3 _cameraNormalLocalDirection;
		private Vector3 _cameraMirroredLocalDirection;
		private Vector3 _currentCameraLocalDirection;
		/// <summary>
		/// Either 1 or −1, multiplied into the state offset's x to place the camera on the chosen
		/// side.
		/// </summary>
		private float _currentCameraLocalXFactor;
		#endregion

		#region ICameraController
		public event System.Action<int, ICameraController> TransformChangeEvent;

		/// <summary>
		/// Change reasons collected between events; cleared only when there is a subscriber, so the
		/// first subscriber receives everything collected before it.
		/// </summary>
		private int _cameraChangeMask;

		public UnityEngine.Camera camera	{ get; private set; }
		/// <summary>
		/// Hides the inherited transform with the value cached in Awake.
		/// </summary>
		public Transform transform			{ get; private set; }
		public Transform cameraTransform	{ get; private set; }
		public int stateMask				{ get; private set; }

		public Vector3 cameraPosition
		{
			get { return cameraTransform.position; }
		}

		public Vector3 cameraForward
		{
			get { return cameraTransform.forward; }
		}

		#endregion

		#region IUpdatable
		public virtual void DoUpdate()
		{
			// Runs first so a state change sets its targets before any easing this frame.
			CheckState();

			float dt						= Time.deltaTime;
			UpdatePosition(dt);
			if((_internalStateMask & InternalStateMask.UpdateYaw) != 0)
			{
				UpdateYaw(dt);
			}

			if((_internalStateMask & InternalStateMask.UpdatePitch) != 0)
			{
				UpdatePitch(dt);
			}

			if((_internalStateMask & (InternalStateMask.UpdateFOV | InternalStateMask.UpdatePositionLerpFactor)) != 0)
			{
				// One factor drives both the field-of-view and follow-rate easing; clamping to
				// zero snaps both to their targets.
				float lerpFactor			= 1f - _transitionLerpFactor * dt;
				if(lerpFactor < 0f)
				{
					lerpFactor				= 0f;
				}
				else if ((_transitionLerpFactor += _transitionLerpAccel * dt) <= 0f)
				{
					_internalStateMask		&= ~(InternalStateMask.UpdateFOV | InternalStateMask.UpdatePositionLerpFactor);
				}

				if((_internalStateMask & InternalStateMask.UpdateFOV) != 0)
				{
					UpdateFOV(lerpFactor);
				}

				if((_internalStateMask & InternalStateMask.UpdatePositionLerpFactor) != 0)
				{
					UpdatePositionLerpFactor(lerpFactor);
				}
			}

			if((_internalStateMask & InternalStateMask.UpdateCameraOffset) != 0)
			{
				UpdateCameraOffset(dt);
			}

			if((_internalStateMask & InternalStateMask.UpdateCameraRotation) != 0)
			{
				UpdateCameraRotation(dt);
			}

			// Runs after yaw and pitch damping so this frame's angles are applied.
			UpdateRotation();

			if(_cameraChangeMask != 0)
			{
				if(TransformChangeEvent != null)
				{
					TransformChangeEvent(_cameraChangeMask, this);
					_cameraChangeMask			= 0;
				}
			}
		}

		/// <summary>
		/// Links kept for the IUpdatable interface; this class does not use them.
		/// </summary>
		IUpdatable IUpdatable.next { get; set; }
		IUpdatable IUpdatable.prev { get; set; }
		#endregion

		private void InitCamera()
		{
			// The camera child's authored rotation becomes the normal side; the mirrored direction
			// flips its x, and LookRotation turns that direction into a rotation.
			_cameraNormalLocalRotation			= cameraTransform.localRotation;
			_cameraNormalLocalDirection			= Math.RotateForward(_cameraNormalLocalRotation);
			_cameraMirroredLocalDirection		= new Vector3(-_cameraNormalLocalDirection.x, _cameraNormalLocalDirection.y, _cameraNormalLocalDirection.z);
			_cameraMirroredLocalRotation		= Quaternion.LookRotation(_cameraMirroredLocalDirection);
		}

		private void SetupCamera()
		{
			// Resets only the direction and side; the camera's current rotation and any running
			// turn are left as they are.
			_currentCameraLocalDirection		= _cameraNormalLocalDirection;
			_currentCameraLocalXFactor			= 1f;
		}
	}
}
