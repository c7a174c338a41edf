/*
 * Follows the player actor from a fixed offset with a fixed viewing direction, registering itself
 * as CameraController.instance while enabled. Setting target snaps the camera to the target plus
 * cameraOffset and enables the component; null disables it, and it retargets whenever
 * PlayerActor.instance changes. Each LateUpdate eases the position toward that point and the
 * rotation toward the offset-derived direction, then raises TransformChangeEvent.
 */
using System;
using UnityEngine;

using Game.Actor;
using Game.Camera;

[AddComponentMenu("Game/Camera/Fixed Direction Camera Controller")]
public class FixedDirCamCtrl : MonoBehaviour, ICameraController 
{
	[SerializeField]
	private IActor _target;
	
	//! Смещение наблюдаемой точки относительно мехи.
	public Vector3 baseLookAtPointOffset = new Vector3(0, 0, -6);
	//! Смещение камеры относительно мехи.
	public Vector3 baseCameraOffset = new Vector3(0, 25, -28);

	//! Коэффициент плавного перемещения камеры горизонтально.
	public float horizontalLerpFactor = 0.15f;
	//! Коэффициент плавного перемещения камеры вертикально.
	public float verticalLerpFactor = 0.02f;
	
	//! Коэффифиент притормаживания квантенион при изменении поворота камеры.
	public float cameraRotationDamping = 3;

	private Vector3 _lookAtPointOffset;
	private Vector3 _cameraOffset;
	private Vector3 _position;
	private Vector3 _forward;
	
	/// <summary>
	/// Weight of the old rotation in the blend. It is 1 right after an offset changes and decays
	/// toward 0.
	/// </summary>
	private float _lerpCameraRotationProgress;
	private Quaternion _startCameraRotation;
	private Quaternion _endCameraRotation;
	private Transform _transform;

	// ICameraController
	public event Action<int, ICameraController> TransformChangeEvent;

	public Camera camera
	{
		get; private set;
	}

	public Vector3 lookAtPointOffset
	{
		get
		{
			return _lookAtPointOffset;
		}
		set
		{
			_lookAtPointOffset = value;
			UpdateTargetCameraRotation();
		}
	}

	public Vector3 cameraOffset
	{
		get
		{
			return _cameraOffset;
		}
		set
		{
			_cameraOffset = value;
			UpdateTargetCameraRotation();
		}
	}

	public Vector3 cameraPosition
	{
		get
		{
			return _position;
		}
	}

	public Vector3 cameraForward
	{
		get
		{
			return _forward;
		}
	}

	public IActor target
	{
		get
		{
			return _target;
		}
		set
		{
			_target = value;
			if(value != null)
			{
				Activate();
			}
			else
			{
				Deactivate();
			}
		}
	}

	protected virtual void Activate()
	{
		// Snaps straight to the target instead of easing toward it.
		_transform.localPosition = _position = target.position + _cameraOffset;
		enabled = true;
	}

	protected virtual void Deactivate()
	{
		enabled = false;
	}

	void Start()
	{
		// _transform must be set before the offset setters, which read its rotation, and the
		// offsets must be set before target, whose Activate uses _cameraOffset.
		_transform = transform;
		camera = GetComponent<Camera>();
		lookAtPointOffset = baseLookAtPointOffset;
		cameraOffset = baseCameraOffset;

		PlayerActor.InstanceChangedEvent += PlayerActorChanged;

		// Prefers the current player actor, else the serialized target. If both are null the
		// component is disabled.
		target = PlayerActor.instance != null ? PlayerActor.instance : _target;
	}

	protected virtual void OnEnable()
	{
		CameraController.instance = this;
	}

	protected virtual void OnDisable()
	{
		// Clears the shared instance only if no other controller has claimed it since.
		if (CameraController.instance == this)
		{
			CameraController.instance = null;
		}
	}

	void OnDestroy()
	{
		PlayerActor.InstanceChangedEvent -= PlayerActorChanged;
	}

	private void PlayerActorChanged(IActor actor)
	{
		target = actor;
	}

	private void UpdateTargetCameraRotation()
	{
		_startCameraRotation = _transform.localRotation;

		// Vector from camera to look point. With the defaults, (0,0,-6) - (0,25,-28) = (0,-25,22),
		// looking down and forward.
		_forward = _lookAtPointOffset - _cameraOffset;

		_endCameraRotation = Quaternion.LookRotation(_forward);

		_lerpCameraRotationProgress = 1.0f;
	}

	void LateUpdate()
	{
		float dt = Time.deltaTime;

		// Needs a non-null target; the target setter enables the component only when one is set.
		Vector3 positionDestination = _target.position + _cameraOffset;
		float hf = horizontalLerpFactor * dt;
		float vf = verticalLerpFactor * dt;

		// Blend weights scale with dt. At 0.02 s, hf = 0.003 and vf = 0.0004, so x follows faster
		// than y and z.
		_position.x = _position.x * (1 - hf) + positionDestination.x * hf;
		_position.y = _position.y * (1 - vf) + positionDestination.y * vf;
		_position.z = _position.z * (1 - vf) + positionDestination.z * vf;


		if (_lerpCameraRotationProgress > 0.001f)
		{
			// Decays by (1 - damping*dt) each frame, e.g. by 0.94 at damping 3 and 0.02 s. Lerp
			// gives the start rotation at 1 and the end rotation near 0; updates stop below 0.001.
			_lerpCameraRotationProgress *= 1 - cameraRotationDamping * dt;

			_transform.localRotation = Quaternion.Lerp(_endCameraRotation, _startCameraRotation, _lerpCameraRotationProgress);
		}

		_transform.localPosition = _position;

		if (TransformChangeEvent != null)
		{
			TransformChangeEvent(1, this);
		}
	}
}
