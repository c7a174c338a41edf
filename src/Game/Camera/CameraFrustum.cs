using UnityEngine;

namespace Game.Camera
{
	/// <summary>
	/// Keeps the side planes of its camera's view frustum (normals point inwards, so a point inside
	/// has a positive distance to each) and the camera position, with the field of view folded into
	/// a distance factor: a narrower view makes things count as nearer.
	/// </summary>
	[RequireComponent(typeof(UnityEngine.Camera))]
	public class CameraFrustum : MonoBehaviour
	{
		/// <summary>
		/// The field of view at which distances count as they are.
		/// </summary>
		private const float ReferenceFieldOfView = 60f;

		private UnityEngine.Camera _camera;
		private Transform _transform;

		public Plane leftFrustumPlane { get; private set; }
		public Plane rightFrustumPlane { get; private set; }
		public Plane bottomFrustumPlane { get; private set; }
		public Plane topFrustumPlane { get; private set; }
		public Vector3 cameraPosition { get; private set; }

		/// <summary>
		/// The squared ratio of the view's half-angle tangent to that of the reference view.
		/// </summary>
		public float sqFovFactor { get; private set; }

		/// <summary>
		/// The view direction scaled by the field-of-view factor.
		/// </summary>
		public Vector3 fovScaledCameraDirection { get; private set; }

		/// <summary>
		/// Also called by the users before they read the frustum, so it is right from the first
		/// frame.
		/// </summary>
		public void Start()
		{
			_camera = GetComponent<UnityEngine.Camera>();
			_transform = transform;
			UpdateFrustum();
		}

		private void LateUpdate()
		{
			UpdateFrustum();
		}

		private void UpdateFrustum()
		{
			if (_camera == null)
				return;

			Vector3 position = _transform.position;
			Vector3 forward = _transform.forward;
			Vector3 right = _transform.right;
			Vector3 up = _transform.up;

			float tanHalfVert = Mathf.Tan(_camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
			float tanHalfHoriz = tanHalfVert * _camera.aspect;

			// Each side plane holds the camera position; its inward normal leans towards the
			// view direction by the half-angle of that side.
			leftFrustumPlane = new Plane((right + forward * tanHalfHoriz).normalized, position);
			rightFrustumPlane = new Plane((-right + forward * tanHalfHoriz).normalized, position);
			bottomFrustumPlane = new Plane((up + forward * tanHalfVert).normalized, position);
			topFrustumPlane = new Plane((-up + forward * tanHalfVert).normalized, position);

			cameraPosition = position;

			float fovFactor = tanHalfVert / Mathf.Tan(ReferenceFieldOfView * 0.5f * Mathf.Deg2Rad);
			sqFovFactor = fovFactor * fovFactor;
			fovScaledCameraDirection = forward * fovFactor;
		}
	}
}
