/*
 * Keeps a UI RectTransform drawn over a world-space target. A target point is projected through
 * the target camera to the screen, then onto the root canvas plane. The result can be clamped on X
 * or Y so the element's corners stay inside a restriction rect. Update repositions only while the
 * target's hasChanged flag is set. Start can resolve the target and camera from scene paths, and
 * setting targetPoint projects any point immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;

namespace GameUI
{
	public class FollowingUIComponent : MonoBehaviour
	{
		[SerializeField]
		private Transform		_targetTransform;
		[SerializeField]
		private Camera			_targetCamera;
		[SerializeField]
		private string			_targetTransformPath;
		[SerializeField]
		private string			_targetCameraPath;

		public RectTransform	movementRestrictionRect;
		public bool				restrictX;
		public bool				restrictY;
		private RectTransform	_transform;
		private Canvas 			_rootCanvas;
		private RectTransform 	_canvasTransform;
		private Vector3 		_targetPoint = Vector3.zero;
		private Vector3 		_worldPoint = Vector3.zero;
		private Vector3[] 		_localVerticies;
		private Vector3[]		_restrictedVerticies = new Vector3[4];

		public Transform targetTransform
		{
			get { return _targetTransform; }
			set
			{
				_targetTransform = value;
				// Flagging the target makes the next Update reposition even when the target itself
				// never moves.
				if(_targetTransform)
					_targetTransform.hasChanged = true;
			}
		}

		public Camera targetCamera { get { return _targetCamera; } set { _targetCamera = value; } }

		/// <summary>
		/// The setter projects the point at once instead of only storing it.
		/// </summary>
		public Vector3 targetPoint { get { return _targetPoint; } set { UpdatePosition(value); } }

		private void Awake()
		{
			_transform = transform as RectTransform;
		}

		private void Start()
		{
			// References assigned in the Inspector take precedence over the lookup paths.
			if(!targetTransform && !string.IsNullOrEmpty(_targetTransformPath))
			{
				var targetObject = GameObject.Find(_targetTransformPath);
				if (targetObject)
					targetTransform = targetObject.transform;
			}

			if(!_targetCamera && !string.IsNullOrEmpty(_targetCameraPath))
			{
				var cameraObject = GameObject.Find(_targetCameraPath);
				if (cameraObject)
					_targetCamera = cameraObject.GetComponent<Camera>();
			}
		}

		private void Update()
		{
			if (_targetTransform == null || !_targetTransform.hasChanged)
				return;

			UpdatePosition(_targetTransform.position);
		}

		private void UpdatePosition(Vector3 targetPos)
		{
			_targetPoint = targetPos;
			UpdateRootCanvas();

			// Without a root canvas or camera, the point is still recorded but the element does
			// not move.
			if (_rootCanvas == null || _targetCamera == null)
				return;

			var screenPoint = RectTransformUtility.WorldToScreenPoint(_targetCamera, _targetPoint);
			// The root canvas's own camera is used for the second projection, so overlay and
			// camera canvases both map correctly.
			RectTransformUtility.ScreenPointToWorldPointInRectangle(_canvasTransform, screenPoint, _rootCanvas.worldCamera, out _worldPoint);

			if (_transform == null)
				Awake();
			if (movementRestrictionRect != null && (restrictX || restrictY))
			{
				// Corner offsets from the pivot are measured once and reused, which assumes the
				// element's size stays fixed afterwards.
				if (_localVerticies == null)
				{
					_localVerticies = new Vector3[4];
					_transform.GetWorldCorners(_localVerticies);
					_localVerticies[0] -= _transform.position;
					_localVerticies[1] -= _transform.position;
					_localVerticies[2] -= _transform.position;
					_localVerticies[3] -= _transform.position;
				}
				movementRestrictionRect.GetWorldCorners(_restrictedVerticies);
				// If the rect's left edge is at x=0 and the element's left corner sits 50 left of
				// its pivot, the lowest allowed x is 50. A right edge at 500 with a corner 50 to
				// the right gives a highest x of 450.
				var bottomLeftPoint = _restrictedVerticies[0] - _localVerticies[0];
				var topRightPoint = _restrictedVerticies[2] - _localVerticies[2];
				if(restrictX)
					_worldPoint.x = Mathf.Clamp(_worldPoint.x, bottomLeftPoint.x, topRightPoint.x);
				if(restrictY)
					_worldPoint.y = Mathf.Clamp(_worldPoint.y, bottomLeftPoint.y, topRightPoint.y);
			}
			if (_transform == null)
				Awake();//warning: Transform is null and even can't checked in UpdatePosition before some time after calling configPanel.transform.SetParent. 
			_transform.position = _worldPoint;
		}

		private void UpdateRootCanvas()
		{
			// Once found, the root canvas is cached for the component's lifetime.
			if (_rootCanvas != null)
				return;
			var parentCanvases = GetComponentsInParent<Canvas>();
			foreach (var canvas in parentCanvases)
			{
				// Nested canvases are skipped; only the root canvas defines the plane used for
				// projection.
				if (!canvas.isRootCanvas)
					continue;
				_rootCanvas = canvas;
				_canvasTransform = _rootCanvas.transform as RectTransform;
				break;
			}
		}
	}
}
