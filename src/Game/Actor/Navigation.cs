/*
 * Moves an actor along a NavMesh path by steering its IMotion component one corner at a time.
 * NavigateTo computes the path and stores each kept corner together with the xz length of the
 * segment leading to it. It then aims the motion and joins the update queue, so DoUpdate can track
 * remaining lengths, correct sideways drift and switch corners until the last one is passed.
 * Navigation also ends through StopNavigation, or when the motion reports it stopped moving.
 * OnActorStart must run before NavigateTo, because it finds the motion component.
 */
using System;
using Game.Common;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.AI;

namespace Game.Actor
{
	public class Navigation : ActorComponent, INavigation, IUpdatable
	{
		public Navigation (Config config)
		{
			// With a null config the mask keeps its default of zero.
			if (config != null) {
				passableLayerMask = config.passableLayerMask;
			}
		}

		/// <summary>
		/// Skips leading segments no longer than SegmentLengthMin and deducts them from the path
		/// length. Returns false if there is no path or no segment is long enough. Calling again
		/// while navigating replaces the path without registering again.
		/// </summary>
		public bool NavigateTo (Vector3 destination, float speed)
		{
			var start = actor.position;
			if (CalculatePath (start, destination)) {
				_navCornerIndex = 0;
				while (true) {

					if (_navCornerIndex == _navCornerCount) {
						return false;
					}

					_navCorner = _navCorners [_navCornerIndex];
					
					if (SegmentLengthMin < _navCorner.w) {
						break;
					}
					_navPathLength -= _navCorner.w;
					_navCornerIndex++;
				}
				var moveDir = new Vector3 (_navCorner.x - start.x, _navCorner.y - start.y, _navCorner.z - start.z);
				// Only the xz part is normalized; y keeps the raw height difference.
				var rsqrt = 1.0f / Mathf.Sqrt (moveDir.x * moveDir.x + moveDir.z * moveDir.z);
				moveDir.x *= rsqrt;
				moveDir.z *= rsqrt;
				UpdateNavSegment (moveDir);
				_motionBehaviour.Move (moveDir, speed); 
				if (!isNavigating) {
					isNavigating = true;
					var updatable = _motionBehaviour as IUpdatable;
					// When UpdateQueue reports the motion component as updating, this one is
					// inserted relative to it; otherwise it is simply added.
					if (updatable != null && UpdateQueue.IsUpdating (updatable)) {
						UpdateQueue.InsertToUpdateQueue (this, updatable);
					} else {
						UpdateQueue.AddToUpdateQueue (this);
					}
					_motionBehaviour.MotionStateChangedEvent += MotionStateChanged;
					navigationEvent.SafeInvoke (true, this);
				}
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Unlike completion, stopping raises no navigationEvent.
		/// </summary>
		public void StopNavigation ()
		{
			if (isNavigating) {
				_motionBehaviour.MotionStateChangedEvent -= MotionStateChanged;
				NavigationEnded ();
			}
		}

		public bool isNavigating { get; private set; }

		public event Action<bool, INavigation> navigationEvent;


		public float navSegmentLength {
			get { return _navSegmentLength; }
		}

		public float navPathLength {
			get { return _navPathLength; }
		}

		public Vector3 navDestination {
			// Valid only after a successful path; the implicit Vector4 conversion drops the stored
			// length.
			get { return _navCorners [_navCornerCount - 1]; }
		}

		public int passableLayerMask { get; set; }

		protected virtual bool CalculatePath (Vector3 start, Vector3 end)
		{
			if (NavMesh.CalculatePath (start, end, passableLayerMask, _navPath)) {
				return CalculatePath (start, _navPath.corners);
			} else {
				return false;
			}
		}

		/// <summary>
		/// Segments of zero xz length are dropped. Example: start (0,0,0) with corners
		/// (0,0,0),(3,0,4) drops the first corner, stores (3,0,4,5) and gives a path length of 5.
		/// </summary>
		protected virtual bool CalculatePath (Vector3 start, Vector3[] corners)
		{
			var cornerCount = corners.Length;
			if (_navCorners == null || _navCorners.Length < cornerCount) {
				_navCorners = new Vector4[cornerCount];
			}
			_navPathLength = 0.0f;
			_navCornerCount = 0;
			for (var i = 0; i != cornerCount; i++) {
				Vector3 end;
				// Start and index are passed by ref, so an override can move the start or consume
				// several corners.
				var length = ProcessSegment (ref start, corners, ref i, out end);				
				if (0.0f < length) {
					_navPathLength += length;
					_navCorners[_navCornerCount++] = new Vector4(end.x, end.y, end.z, length);
					start = end;
				}
			}
				
			return 0 < _navCornerCount;
		}

		protected virtual float ProcessSegment (ref Vector3 start, Vector3[] corners, ref int cornerIndex, out Vector3 end)
		{
			end = corners [cornerIndex];
			return new Vector2 (end.x - start.x, end.z - start.z).magnitude;
		}

		private void UpdateNavSegment (Vector3 moveDirection)
		{
			// Right is forward turned clockwise as seen from above: forward along +x gives right
			// along -z.
			_navSegmentLength = _navCorner.w;
			_navSegmentForward.x = moveDirection.x;
			_navSegmentForward.y = moveDirection.z;
			_navSegmentRight.x = moveDirection.z;
			_navSegmentRight.y = -moveDirection.x;
		}

		protected virtual void NavigationCompleted ()
		{
			// Because it unsubscribes before zeroing the speed, any motion-state change this
			// causes no longer reaches MotionStateChanged.
			_motionBehaviour.MotionStateChangedEvent -= MotionStateChanged;
			_motionBehaviour.speedFactor = 0.0f;

			NavigationEnded ();
			navigationEvent.SafeInvoke (false, this);
		}

		private void NavigationEnded ()
		{
			isNavigating = false;			
			UpdateQueue.RemoveFromUpdateQueue (this);
		}

		void MotionStateChanged (bool isMoving, IActor actor)
		{
			if (!isMoving) {
				StopNavigation ();
			}
		}

		IUpdatable IUpdatable.next { get; set; }

		IUpdatable IUpdatable.prev { get; set; }

		public virtual void DoUpdate ()
		{
			// The dot product is the distance still ahead along the segment, measured from the
			// position after this frame's motion. At or below zero the corner counts as reached.
			var toPos = actor.position + _motionBehaviour.deltaPosition;
			var v = new Vector2 (_navCorner.x - toPos.x, _navCorner.z - toPos.z);
			var dot = Vector2.Dot (v, _navSegmentForward);

			if (dot <= 0.0f) {
				_navPathLength -= _navSegmentLength;
				_navCornerIndex++;
				while (true) {
					if (_navCornerIndex < _navCornerCount) {
						_navCorner = _navCorners [_navCornerIndex];
						if (SegmentLengthMin < _navCorner.w) {
							var moveDir = new Vector3 (_navCorner.x - toPos.x, _navCorner.y - toPos.y, _navCorner.z - toPos.z);
							var rsqrt = 1.0f / Mathf.Sqrt (moveDir.x * moveDir.x + moveDir.z * moveDir.z);
							moveDir.x *= rsqrt;
							moveDir.z *= rsqrt;
							UpdateNavSegment (moveDir);

							_motionBehaviour.moveDirection = moveDir;
							break;
						}
						_navPathLength -= _navCorner.w;
					} else {
						_navSegmentLength = dot;
						NavigationCompleted ();
						break;
					}
					_navCornerIndex++;
				}
			} else {
				_navPathLength -= _navSegmentLength - dot;
				_navSegmentLength = dot;

				// Adds a sideways pull that grows with the distance ahead and with the lateral
				// offset. Example: forward (1,0), right (0,-1) and v (4,-1) give a correction of
				// (4,-9), steering hard back toward the segment line.
				var correcction = v + _navSegmentRight * (dot * Vector2.Dot (v, _navSegmentRight) * NavDirectionCorrectionFactor);

				var rlen = 1.0f / Mathf.Sqrt (correcction.x * correcction.x + correcction.y * correcction.y);
				_motionBehaviour.moveDirection = new Vector3 (correcction.x * rlen, _navCorner.y - toPos.y, correcction.y * rlen);
			}
		}

		protected override void RemoveComponent ()
		{
			StopNavigation ();
			// Stop first, because StopNavigation still uses the motion component.
			_motionBehaviour = null;
			base.RemoveComponent ();
		}

		public override void OnActorStart ()
		{
			_motionBehaviour = Iface.FindIface<IMotion> (actor);
		}

		public override void OnActorDeactivate ()
		{
			StopNavigation ();
		}

		const float NavDirectionCorrectionFactor = 2.0f;
		const float SegmentLengthMin = 0.3f;

		/// <summary>
		/// Current target corner: xyz is its position, and w is the xz length of the segment ending
		/// there.
		/// </summary>
		Vector4 _navCorner;

		Vector2 _navSegmentForward;

		Vector2 _navSegmentRight;

		float _navSegmentLength;

		float _navPathLength;

		int _navCornerIndex;

		int _navCornerCount;

		Vector4[] _navCorners;

		IMotion _motionBehaviour;

		/// <summary>
		/// Shared by every instance; its corners are copied into _navCorners straight away.
		/// </summary>
		static NavMeshPath _navPath = new NavMeshPath ();

		IActor _actor;

		[Serializable]
		public class Config
		{
			public int passableLayerMask = ~0;
		}
	}
}
