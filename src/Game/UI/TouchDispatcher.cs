/*
 * Turns touches into began, moved and ended callbacks for the objects the pointer hits, using the
 * left mouse button when no touch is present. Each Update also raises screenSizeChangedEvent when
 * the packed screen size differs from the last one. On a press, a raycast from the attached camera
 * finds the hit collider. Global touchBeganEvent listeners get the first chance to capture the
 * press, then the per-GameObject subscriptions do, falling back to the collider's rigidbody
 * object. An uncaptured press continues the ray to the next collider behind. Moves reach global
 * listeners first, while ends reach the bound object's subscription first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
	public class TouchDispatcher : MonoBehaviour
	{
		/// <summary>
		/// Per-finger record that is reused across presses. gameObject and collider name the object
		/// the press is bound to, and they are cleared when the press ends or is not captured.
		/// </summary>
		public class Touch
		{
			public Vector2 screenPosition;
			public TouchPhase phase;
			public GameObject gameObject;
			public Collider collider;
			public readonly int fingerId;

			public Touch(int fingerId)
			{
				this.fingerId = fingerId;
			}
		}

		/// <summary>
		/// Delegates registered for one GameObject. checkReleasedObject makes Ended raycast again
		/// to tell whether the release happened over the same object.
		/// </summary>
		private class Subscription
		{
			public TouchDispatcher.TouchBeganDelegate beganDelegate;
			public TouchDispatcher.TouchMovedDelegate movedDelegate;
			public TouchDispatcher.TouchEndedDelegate endedDelegate;
			public bool checkReleasedObject;
		}

		/// <summary>
		/// Began handlers receive the screen position with the hit point's world z as depth, and
		/// they set captured to stop further dispatch.
		/// </summary>
		public delegate void TouchBeganDelegate(Vector3 screenPosition, TouchDispatcher.Touch touch, ref bool captured);

		public delegate void TouchMovedDelegate(Vector2 screenPosition, TouchDispatcher.Touch touch);

		public delegate void TouchMovedGlobalDelegate(Vector2 screenPosition, TouchDispatcher.Touch touch, ref bool captured);

		public delegate void TouchEndedDelegate(Vector2 screenPosition, TouchDispatcher.Touch touch, bool isReleasedOnObject);

		public static TouchDispatcher instance
		{
			get;
			private set;
		}

		public LayerMask layerMask;

		public float maxDistance = 100f;

		/// <summary>
		/// Last seen screen size packed as height &lt;&lt; 16 | width, so 1920×1080 packs to
		/// 70780800. Because it starts at 0, the first Update fires the event for any nonzero size.
		/// </summary>
		private int _screenSize;

		/// <summary>
		/// Keyed by finger id; the mouse always uses id 0.
		/// </summary>
		private Dictionary<int, TouchDispatcher.Touch> _touches = new Dictionary<int, TouchDispatcher.Touch>();

		private Dictionary<GameObject, TouchDispatcher.Subscription> _subscriptionMap;

		public UnityEngine.Camera camera
		{
			get;
			private set;
		}

		public event Action<int, int> screenSizeChangedEvent;

		public event TouchDispatcher.TouchBeganDelegate touchBeganEvent;

		public event TouchDispatcher.TouchMovedGlobalDelegate touchMovedEvent;

		public event TouchDispatcher.TouchEndedDelegate touchEndedEvent;

		/// <summary>
		/// Delegates combine, so subscribing the same handler twice calls it twice.
		/// checkReleasedObject is overwritten by the latest call for that object.
		/// </summary>
		public void Subscribe(GameObject gameObject, TouchDispatcher.TouchBeganDelegate beganDelegate, TouchDispatcher.TouchMovedDelegate movedDelegate, TouchDispatcher.TouchEndedDelegate endedDelegate, bool checkReleasedObject)
		{
			TouchDispatcher.Subscription subscription;
			if (!this._subscriptionMap.TryGetValue(gameObject, out subscription))
			{
				subscription = new TouchDispatcher.Subscription();
				this._subscriptionMap.Add(gameObject, subscription);
			}
			subscription.beganDelegate += beganDelegate;
			subscription.movedDelegate += movedDelegate;
			subscription.endedDelegate += endedDelegate;
			subscription.checkReleasedObject = checkReleasedObject;
		}

		/// <summary>
		/// The object's entry is dropped only once all three delegate lists are empty.
		/// </summary>
		public void Unsubscribe(GameObject gameObject, TouchDispatcher.TouchBeganDelegate beganDelegate, TouchDispatcher.TouchMovedDelegate movedDelegate, TouchDispatcher.TouchEndedDelegate endedDelegate)
		{
			TouchDispatcher.Subscription subscription;
			if (this._subscriptionMap.TryGetValue(gameObject, out subscription))
			{
				subscription.beganDelegate -= beganDelegate;
				subscription.movedDelegate -= movedDelegate;
				subscription.endedDelegate -= endedDelegate;
				if (subscription.beganDelegate == null && subscription.endedDelegate == null && subscription.movedDelegate == null)
				{
					this._subscriptionMap.Remove(gameObject);
				}
			}
		}

		private void Awake()
		{
			this._subscriptionMap = new Dictionary<GameObject, TouchDispatcher.Subscription>();
			this.camera = base.GetComponent<UnityEngine.Camera>();
			// The last dispatcher to run Awake becomes the shared instance.
			TouchDispatcher.instance = this;
		}

		private void OnDestroy()
		{
			this._subscriptionMap = null;
			this._touches = null;
			this.screenSizeChangedEvent = null;
			// Only clears the shared instance if it still points here, so a newer dispatcher is
			// not lost.
			if (TouchDispatcher.instance == this)
			{
				TouchDispatcher.instance = null;
			}
		}

		private void Update()
		{
			int height = Screen.height;
			int width = Screen.width;
			// Any change in either dimension alters the packed value, which is what triggers the
			// event below.
			int screenSize = height << 16 | width;
			if (this._screenSize != screenSize)
			{
				this._screenSize = screenSize;
				if (this.screenSizeChangedEvent != null)
				{
					this.screenSizeChangedEvent(width, height);
				}
			}
			int touchCount = Input.touchCount;
			// Touches take precedence; the mouse path runs only in frames with no touches.
			if (0 < touchCount)
			{
				int touchIndex = 0;
				while (true)
				{
					global::UnityEngine.Touch touch = Input.GetTouch(touchIndex);
					TouchPhase phase = touch.phase;
					if (phase != TouchPhase.Began)
					{
						if (phase != TouchPhase.Moved)
						{
							// Stationary touches are ignored and need no dispatch.
							switch (phase)
							{
							case TouchPhase.Stationary:
								break;
							case TouchPhase.Ended:
								this.Ended(touch.fingerId, touch.position);
								break;
							default:
								if (phase == TouchPhase.Canceled)
								{
									this.Canceled(touch.fingerId, touch.position);
								}
								break;
							}
						}
						else
						{
							this.Moved(touch.fingerId, touch.position);
						}
					}
					else
					{
						this.Began(touch.fingerId, touch.position);
					}
					touchIndex++;
					if (touchIndex >= touchCount)
					{
						return;
					}
				}
			}
			else if (Input.GetMouseButtonDown(0))
			{
				// Mouse input maps to finger 0: button down begins, button up ends, and button
				// held counts as a move.
				this.Began(0, Input.mousePosition);
			}
			else if (Input.GetMouseButtonUp(0))
			{
				this.Ended(0, Input.mousePosition);
			}
			else if (Input.GetMouseButton(0))
			{
				this.Moved(0, Input.mousePosition);
			}
			else
			{
				// Covers a captured press and release in the same frame. The Down branch wins, so
				// no Up is seen and the touch would otherwise stay in Began.
				if (this._touches.ContainsKey(0) && this._touches[0].phase == TouchPhase.Began)
				{
					this.Ended(0, Input.mousePosition);
				}
			}
		}

		private void Began(int fingerId, Vector2 screenPos)
		{
			// A finger id's record is created once and then reused for every later press.
			if (!this._touches.ContainsKey(fingerId))
			{
				this._touches.Add(fingerId, new TouchDispatcher.Touch(fingerId));
			}
			TouchDispatcher.Touch touch = this._touches[fingerId];
			touch.screenPosition = screenPos;
			touch.phase = TouchPhase.Began;
			Ray ray = this.camera.ScreenPointToRay(screenPos);
			RaycastHit raycastHit;
			if (Physics.Raycast(ray, out raycastHit, maxDistance, layerMask))
			{
				touch.collider = raycastHit.collider;
				touch.gameObject = raycastHit.collider.gameObject;
				// Carries the hit point's world z so Began handlers get depth along with the
				// screen position.
				Vector3 screenPosWithDepth = new Vector3(screenPos.x, screenPos.y, raycastHit.point.z);
				if (touchBeganEvent != null)
				{
					bool captured = false;
					// Global listeners go first; if they capture, no object subscription is
					// called.
					this.touchBeganEvent.Invoke(screenPosWithDepth, touch, ref captured);
					if (captured)
					{
						return;
					}
				}
				while (true)
				{
					TouchDispatcher.Subscription subscription;
					// Looks up the hit object first, then the collider's rigidbody object. If
					// neither is subscribed, dispatch ends.
					if (!this._subscriptionMap.TryGetValue(touch.gameObject, out subscription))
					{
						Rigidbody attachedRigidbody = raycastHit.collider.attachedRigidbody;
						if (attachedRigidbody == null)
						{
							break;
						}
						touch.gameObject = attachedRigidbody.gameObject;
						if (!this._subscriptionMap.TryGetValue(touch.gameObject, out subscription))
						{
							break;
						}
					}
					// A subscribed object without a began delegate ends dispatch with the touch
					// still bound to it, so its moved and ended delegates still fire.
					if (subscription.beganDelegate == null)
					{
						return;
					}
					// Capturing keeps the touch bound to this object for later moves and the
					// release.
					bool captured = false;
					subscription.beganDelegate(screenPosWithDepth, touch, ref captured);
					if (captured)
					{
						return;
					}
					// Moves the ray origin 0.001 units past this hit, so the next raycast finds
					// the collider behind it.
					ray.origin = ray.GetPoint(raycastHit.distance + 0.001f);
					if (!Physics.Raycast(ray, out raycastHit, maxDistance, layerMask))
					{
						break;
					}
					screenPosWithDepth.z = raycastHit.point.z;
					touch.collider = raycastHit.collider;
					touch.gameObject = raycastHit.collider.gameObject;
				}
				// Nobody captured, so the touch is marked ended and unbound. Later moves then
				// reach only global listeners, and the release reaches no object.
				touch.phase = TouchPhase.Ended;
				touch.collider = null;
				touch.gameObject = null;
			}
			else
			{
				// A miss still notifies global listeners with depth 0, and their capture flag is
				// ignored.
				if (touchBeganEvent != null)
				{
					bool captured = false;
					this.touchBeganEvent.Invoke(screenPos, touch, ref captured);
				}
			}
		}

		private void Moved(int fingerId, Vector2 screenPos)
		{
			TouchDispatcher.Touch touch;
			if (!this._touches.TryGetValue(fingerId, out touch))
			{
				return;
			}
			touch.screenPosition = screenPos;
			touch.phase = TouchPhase.Moved;
			if (touchMovedEvent != null)
			{
				bool captured = false;
				this.touchMovedEvent.Invoke(screenPos, touch, ref captured);
				if (captured)
				{
					return;
				}
			}
			TouchDispatcher.Subscription subscription;
			if (!object.ReferenceEquals(touch.gameObject, null) && this._subscriptionMap.TryGetValue(touch.gameObject, out subscription) && subscription.movedDelegate != null)
			{
				subscription.movedDelegate(screenPos, touch);
			}
		}

		private void Ended(int fingerId, Vector2 screenPos)
		{
			TouchDispatcher.Touch touch;
			if (!this._touches.TryGetValue(fingerId, out touch))
			{
				return;
			}
			touch.screenPosition = screenPos;
			touch.phase = TouchPhase.Ended;
			bool isReleasedOnObject = false;
			TouchDispatcher.Subscription subscription;
			// Only objects bound at the press get an ended callback.
			if (!object.ReferenceEquals(touch.gameObject, null) && this._subscriptionMap.TryGetValue(touch.gameObject, out subscription) && subscription.endedDelegate != null)
			{
				RaycastHit raycastHit;
				// Counts as released on the object when the new hit collider's object, or its
				// rigidbody's object, is the bound object.
				if (subscription.checkReleasedObject && Physics.Raycast(this.camera.ScreenPointToRay(screenPos), out raycastHit, this.maxDistance, this.layerMask))
				{
					if (object.ReferenceEquals(touch.gameObject, raycastHit.collider.gameObject))
					{
						isReleasedOnObject = true;
					}
					else
					{
						Rigidbody attachedRigidbody = raycastHit.collider.attachedRigidbody;
						if (attachedRigidbody != null && object.ReferenceEquals(touch.gameObject, attachedRigidbody.gameObject))
						{
							isReleasedOnObject = true;
						}
					}
				}
				subscription.endedDelegate(screenPos, touch, isReleasedOnObject);
			}
			if (touchEndedEvent != null)
			{
				this.touchEndedEvent(screenPos, touch, isReleasedOnObject);
			}
			// Unbinding after both callbacks lets them still read the bound object.
			touch.collider = null;
			touch.gameObject = null;
		}

		private void Canceled(int fingerId, Vector2 screenPos)
		{
			TouchDispatcher.Touch touch;
			if (!this._touches.TryGetValue(fingerId, out touch))
			{
				return;
			}
			touch.screenPosition = screenPos;
			// A cancel is handled like an end, but it always reports that the touch was not
			// released on the object.
			touch.phase = TouchPhase.Canceled;
			TouchDispatcher.Subscription subscription;
			if (!object.ReferenceEquals(touch.gameObject, null) && this._subscriptionMap.TryGetValue(touch.gameObject, out subscription) && subscription.endedDelegate != null)
			{
				subscription.endedDelegate(screenPos, touch, false);
			}
			if (touchEndedEvent != null)
			{
				this.touchEndedEvent(screenPos, touch, false);
			}
			touch.collider = null;
			touch.gameObject = null;
		}
	}
}
