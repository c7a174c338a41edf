/*
 * Orbits a camera rig by yaw and clamped pitch, zooms by blending field of view and a look-at
 * offset, and plays queued position, rotation and zoom animations one after another. Each
 * AddAnimation call enqueues a closure; UpdateAnimQueueActions starts the next only when none
 * runs, and each coroutine clears _inAnimation and calls it again when done, raising
 * onAnimationChainFinished once the queue is empty. Rotate input is ignored during animations. A
 * separate path measures skinned mesh bounds to pick a field of view and look-at point, set
 * instantly or eased in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Actor;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GameUI
{
	public class GarageCamera : MonoBehaviour
	{
		/// <summary>
		/// Both limits default to -180, which pins pitch at -180 unless changed; SetAngles clamps
		/// every pitch into this range.
		/// </summary>
		public float minPitch = -180.0f;
		public float maxPitch = -180.0f;

		/// <summary>
		/// Field of view at zoom 0 and zoom 1; zoom 0.5 with these defaults gives 55.
		/// </summary>
		public float zoomInFov = 40;
		public float zoomOutFov = 70;

		/// <summary>
		/// Per-second rates: distance units, degrees, and zoom factor.
		/// </summary>
		public float animationMovementSpeed = 10;
		public float animationRotationSpeed = 10;
		public float animationZoomSpeed = 1;

		public float slotViewSlotXAngle = -30;

		public float autoFovAngleMult = 1.2f;

		public Vector3 zoomInOffset;
		public Vector3 zoomOutOffset;

		public AnimationCurve movementCurve;

		public Camera camera;
		public Transform lookAtRootTransform;

		public event Action onAnimationChainFinished;

		private Transform _transform;

		private float _angleX = 0.0f;
		private float _angleY = 0.0f;

		private float _zoom = 1.0f;

		private bool _inAnimation;

		/// <summary>
		/// Pending animation starters, run strictly in order.
		/// </summary>
		private Queue<Action> _animationActionsChain = new Queue<Action>();

		public float zoom
		{
			get
			{
				return _zoom;
			}
			set
			{
				SetZoomFactor(value);
			}
		}
		
		void Awake()
		{
			_transform = transform;
			
			// The rig starts at the zoom-out values, matching _zoom 1.
			camera.fieldOfView = zoomOutFov;
			lookAtRootTransform.localPosition = zoomOutOffset;
		}
		
		/// <summary>
		/// Keeps the signed fractional turn, so results lie in (-360, 360): 370 gives 10 and -370
		/// gives -10, as the int cast truncates toward zero.
		/// </summary>
		private float ClampAngle(float angle)
		{
			float absAngle = angle / 360.0f;
			return (absAngle - (int)absAngle) * 360.0f;
		}

		public void Rotate(Vector2 step)
		{
			Rotate(step.x, step.y);
		}

		/// <summary>
		/// stepHor changes yaw and stepVert changes pitch.
		/// </summary>
		public void Rotate(float stepHor, float stepVert)
		{
			if (_inAnimation)
			{
				return;
			}

			SetAngles(_angleX + stepVert, _angleY + stepHor);
		}

		private void SetAngles(float angleX, float angleY)
		{
			_angleX = Mathf.Clamp(angleX, minPitch, maxPitch);
			_angleY = ClampAngle(angleY);

			// Yaw turns around world up, then pitch around the yawed right axis.
			_transform.rotation = Quaternion.AngleAxis(_angleY, Vector3.up) * Quaternion.AngleAxis(_angleX, Vector3.right);
		}

		public GarageCamera AddAnimation_PositionTo(Vector3 pos)
		{
			// StartCoroutine runs the body up to its first yield, which sets _inAnimation, so a
			// second Add in the same chain is queued rather than started.
			_animationActionsChain.Enqueue(delegate ()
			{
				StartCoroutine(AnimatePositionToCoroutine(pos));
			});
			
			UpdateAnimQueueActions();
			
			// Returns this so calls can be chained.
			return this;
		}
		
		public GarageCamera AddAnimation_RotationTo(Vector2 horVertAngles)
		{
			_animationActionsChain.Enqueue(delegate ()
			{
				StartCoroutine(AnimateRotationToCoroutine(horVertAngles));
			});
			
			UpdateAnimQueueActions();
			
			return this;
		}
		
		public GarageCamera AddAnimation_ZoomTo(float zoom)
		{
			_animationActionsChain.Enqueue(delegate()
			{
				StartCoroutine(AnimateZoomToCoroutine(Mathf.Clamp01(zoom)));
			});
			
			UpdateAnimQueueActions();
			
			return this;
		}
		
		public GarageCamera AddAnimation_SlotDirTo(Vector3 viewDir)
		{
			return AddAnimation_RotationTo(CalcAnglesBySlotVector(viewDir));
		}

		/// <summary>
		/// Zoom 0 selects the zoom-in values and 1 the zoom-out values; inputs outside 0..1 are
		/// clamped.
		/// </summary>
		private void SetZoomFactor(float zoom)
		{
			_zoom = Mathf.Clamp01(zoom);
			
			camera.fieldOfView = Mathf.Lerp(zoomInFov, zoomOutFov, _zoom);
			
			Vector3 frontOffset = Vector3.zero;
			
			frontOffset.x = Mathf.Lerp(zoomInOffset.x, zoomOutOffset.x, _zoom);
			frontOffset.y = Mathf.Lerp(zoomInOffset.y, zoomOutOffset.y, _zoom);
			frontOffset.z = Mathf.Lerp(zoomInOffset.z, zoomOutOffset.z, _zoom);

			lookAtRootTransform.localPosition = frontOffset;
		}

		public void AddZoomFactor(float zoomInc)
		{
			SetZoomFactor(_zoom + zoomInc);
		}
		
		public void StopCurrentAnim()
		{
			// The finished event fires only if an animation was running or queued.
			bool wasInAnim = _inAnimation || _animationActionsChain.Count > 0;
			
			_animationActionsChain.Clear();
			// Also stops the field-of-view easing coroutine.
			StopAllCoroutines();

			_inAnimation = false;

			if (wasInAnim && onAnimationChainFinished != null)
			{
				onAnimationChainFinished();
			}
		}
		
		private void UpdateAnimQueueActions()
		{
			if (_inAnimation)
			{
				return;
			}
			
			if (_animationActionsChain.Count > 0)
			{
				Action anim = _animationActionsChain.Dequeue();

				anim();
			}
			else
			{
				// With an idle state and empty queue, the chain is reported finished.
				if (onAnimationChainFinished != null)
				{
					onAnimationChainFinished();
				}
			}
		}
		
		private IEnumerator AnimatePositionToCoroutine(Vector3 pos)
		{
			_inAnimation = true;
			
			Vector3 revDir = _transform.position - pos;
			
			float dist = revDir.magnitude;

			revDir.Normalize();
			
			float originalDist = dist;
			
			while (dist > 0.0f)
			{
				yield return null;
				
				// dist shrinks by speed times deltaTime; the curve maps progress 0..1, so the
				// position eases and lands on pos when the curve maps 1 to 1.
				dist = Mathf.MoveTowards(dist, 0.0f, Time.deltaTime * animationMovementSpeed);
				
				float curDistScale = 1.0f - movementCurve.Evaluate(1.0f - dist / originalDist);
				
				_transform.position = pos + revDir * originalDist * curDistScale;
			}
			
			_inAnimation = false;
			
			UpdateAnimQueueActions();
		}
		
		private IEnumerator AnimateRotationToCoroutine(Vector2 horVertAngles)
		{
			_inAnimation = true;
			
			// Offsets from the target pitch and yaw; yaw is wrapped once by 360 for the short way,
			// e.g. from 170 to -170 gives 340, wrapped to -20.
			float distX = _angleX - Mathf.Clamp(horVertAngles.y, minPitch, maxPitch);
			float distY = _angleY - ClampAngle(horVertAngles.x);

			if (distY > 180.0f)
			{
				distY -= 360.0f;
			}
			if (distY < -180.0f)
			{
				distY += 360.0f;
			}
			
			// Runs until both offsets are exactly zero, which MoveTowards reaches.
			while (Mathf.Max(distX, distY) > 0.0f || Mathf.Min(distX, distY) < 0.0f)
			{
				yield return null;
				
				distX = Mathf.MoveTowards(distX, 0.0f, Time.deltaTime * animationRotationSpeed);
				distY = Mathf.MoveTowards(distY, 0.0f, Time.deltaTime * animationRotationSpeed);

				// horVertAngles.x is yaw and y is pitch.
				SetAngles(horVertAngles.y + distX, horVertAngles.x + distY);
			}

			_inAnimation = false;
			
			UpdateAnimQueueActions();
		}

		private IEnumerator AnimateZoomToCoroutine(float targetZoom)
		{
			_inAnimation = true;
			
			// dist is kept positive with dir holding the sign: from 1 to 0, dir is -1 and zoom = 0
			// + dist falls to 0.
			float dist = targetZoom - _zoom;

			float dir = 1.0f;
			
			if (dist < 0.0f)
			{
				dir = -1.0f;
				dist = -dist;
			}
			
			while (dist > 0.0f)
			{
				yield return null;
				
				dist = Mathf.MoveTowards(dist, 0.0f, Time.deltaTime * animationZoomSpeed);
				
				zoom = targetZoom - dir * dist;
			}
			
			zoom = targetZoom;
			
			_inAnimation = false;
			
			UpdateAnimQueueActions();
		}

		private Vector2 CalcAnglesBySlotVector(Vector3 viewVector)
		{
			Vector3 viewLocalDir = camera.transform.forward;

			// Both vectors are flattened to the ground plane; FromToRotation gives the yaw
			// difference (0..360), added to current yaw, with pitch fixed at slotViewSlotXAngle.
			viewVector.y = 0.0f;
			viewVector.z = -viewVector.z; // if look to local z axis directly then Y leave in target plane.

			viewLocalDir.y = 0.0f;
			
			Quaternion horQuat = Quaternion.FromToRotation(viewLocalDir, viewVector);
			Vector3 euler = horQuat.eulerAngles;
			float dHoriz = euler.y;

			return new Vector2(_angleY + dHoriz, slotViewSlotXAngle);
		}

		/// <summary>
		/// Returns false when references are missing, the array is empty or the camera sits on the
		/// look-at point.
		/// </summary>
		private bool GetFovByRenderers(SkinnedMeshRenderer[] renderers, out float outFov, out Vector3 outLookAtPos)
		{
			outFov = 0.0f;
			outLookAtPos = Vector3.zero;
		
			if (lookAtRootTransform == null || camera == null)
			{
				return false;
			}

			if (renderers.Length <= 0)
			{
				return false;
			}

			Bounds bounds = renderers[0].bounds;

			for (int i = 1; i < renderers.Length; ++i)
			{
				// Renderers from the second on are set to update bounds off screen before merging.
				renderers[i].updateWhenOffscreen = true;

				bounds.Encapsulate(renderers[i].bounds);
			}

			Vector3 camToLookDirVector = camera.transform.position - lookAtRootTransform.position;
			float dist = camToLookDirVector.magnitude;

			if (dist <= 0.0f)
			{
				return false;
			}

			float boundsHeight = bounds.extents.y;
			float tanConst = boundsHeight / dist;
			// Half-height angle at the current distance, doubled and scaled: extents.y 1 at
			// distance 2 gives 2 × 1.2 × atan(0.5) ≈ 63.8 degrees.
			float dAngle = 2.0f * autoFovAngleMult * Mathf.Atan(tanConst) * Mathf.Rad2Deg;

			outFov = dAngle;
			outLookAtPos = bounds.center;
			
			return true;
		}
		
		public void SetFovByMechBbox(Mech mech)
		{
			if (mech == null)
			{
				return;
			}

			SkinnedMeshRenderer[] allRenderers = mech.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
			
			float fov = 0.0f;
			Vector3 lookAtPos = Vector3.zero;
			if (GetFovByRenderers(allRenderers, out fov, out lookAtPos))
			{
				camera.fieldOfView = fov;
				lookAtRootTransform.position = lookAtPos;
			}
		}

		public void AnimateToFovByMechBbox(IRenderable renderable)
		{
			if (renderable == null) return;
			StartCoroutine(TargetFovAnimationCoroutine(renderable));
		}

		private IEnumerator TargetFovAnimationCoroutine(IRenderable renderable)
		{
			// Ждём обновления рендереров, чтобы Bounds заактулизировалась
			float targetFov = 0.0f;
			Vector3 targetLookAtPos = Vector3.zero;
			yield return null;

			var renderers = renderable.SkinnedMeshRenderers;
			// Gives up without change if bounds cannot be measured or give no positive field of
			// view.
			if (!GetFovByRenderers(renderers, out targetFov, out targetLookAtPos) || targetFov <= 0.0f)
			{
				yield break;
			}

			float fovEpsilon = 0.1f;
			float distEpsilon = 0.05f;
			YieldInstruction period = new WaitForSeconds(0.03f);
			var finished = false;
			// Every 0.03 s, field of view and look-at point each move a tenth of the remaining
			// gap; the loop ends only when both are within epsilon. A 20 degree gap needs about
			// fifty steps.
			while (!finished)
			{
				yield return period;

				float currFov = camera.fieldOfView;
				Vector3 currCenter = lookAtRootTransform.position;

				float fovStep = targetFov - currFov;
				Vector3 centerStep = targetLookAtPos - currCenter;

				camera.fieldOfView = currFov + fovStep / 10;

				if (Mathf.Abs(fovStep) <= fovEpsilon)
				{
					finished = true;
					camera.fieldOfView = targetFov;
				}

				lookAtRootTransform.position = currCenter + centerStep / 10;

				if (centerStep.magnitude <= distEpsilon)
				{
					lookAtRootTransform.position = targetLookAtPos;
				}
				else
				{
					// A look-at gap still too large undoes the finish set by the field-of-view
					// check.
					finished = false;
				}
			}
		}
	}
}
