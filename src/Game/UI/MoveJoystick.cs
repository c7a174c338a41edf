/*
 * Moves the player actor from a virtual stick combined with keyboard keys. Each frame Update
 * merges the touch vector with the keyboard axes into one vector of at most unit length.
 * OnVectorChanged then writes a speed and a camera-relative ground direction into the IMotion
 * taken from the current player actor. The object is active only while a player actor exists. On
 * devices reporting a QWERTY keyboard only its child visuals are hidden, so the keyboard keeps
 * driving motion.
 */
using Game.Actor;
using Game.Common;
using Game.Match;
using Game.Utils;
using UnityEngine;
using Math = Game.Utils.Math;
using Game.Camera;

namespace Game.UI
{
	public class MoveJoystick: VirtualJoystick
	{
		/// <summary>
		/// Multiplies the stick length into speedFactor; for example, a full stick (length 1) with
		/// a scale of 2 gives a speedFactor of 2.
		/// </summary>
		[SerializeField] float _speedScale;

		/// <summary>
		/// Null while there is no player actor, which turns OnVectorChanged into a no-op.
		/// </summary>
		IMotion _motion;
		IActor _actor;

		protected void Awake()
		{
			// _actor starts null, so when there is no player actor the call below returns early
			// and the object stays inactive from this line.
			gameObject.SetActive(false);
			PlayerActor.InstanceChangedEvent += OnPlayerActorChanged;
			OnPlayerActorChanged(PlayerActor.instance);

			// Only the child visuals are hidden. The object stays active, so Update keeps reading
			// the keyboard.
			if (ZENRIVAN.NativeServices.PlatformManagement.CurrentDevice.HasQwertyKeyboard)
				SetActive(false);

			ZENRIVAN.NativeServices.PlatformManagement.OnDeviceConfigurationChanged
						+= OnDeviceConfigurationChanged;
		}

		private void OnDeviceConfigurationChanged(ZENRIVAN.NativeServices.PlatformManagement.DeviceInfo deviceInfo)
		{
			// Re-evaluates the same rule whenever platform management reports a new device
			// configuration.
			SetActive(!deviceInfo.HasQwertyKeyboard);
		}

		protected override void OnDestroy()
		{
			PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;
			ZENRIVAN.NativeServices.PlatformManagement.OnDeviceConfigurationChanged
						-= OnDeviceConfigurationChanged;
			StopInput();
			base.OnDestroy();
		}

		void OnPlayerActorChanged(IActor playerActor)
		{
			// Ignores repeated notifications for the same actor, so the motion is not looked up
			// again.
			if (_actor == playerActor)
				return;
			_actor = playerActor;
			if (_actor != null)
			{
				// The object is activated before input starts so that Update runs for the new
				// actor.
				gameObject.SetActive(true);
				StartInput();
			}
			else
			{
				StopInput();
				gameObject.SetActive(false);
			}
		}

		void StartInput()
		{
			_motion = _actor.FindIface<IMotion>();
			// Pushes the current vector at once, so the new actor gets a speed and direction
			// without waiting a frame.
			OnVectorChanged();
		}

		void StopInput()
		{
			_motion = null;
		}

		protected override void OnVectorChanged()
		{
			if (_motion == null)
				return;

			// Below the 0.01 dead zone, or while the match is not connected, the speed is zero.
			// With the direction locked only the forward part counts, clamped to [0,
			// VectorLength]: stick (0.6, 0.8) gives 0.8 × scale, and stick (0.6, -0.8) gives 0, so
			// pulling back stops the actor.
			if (0.01f < VectorLength && Match.Match.IsConnected())
				_motion.speedFactor = (_motion.directionLocked ? Mathf.Clamp(Vector.y, 0, VectorLength) : VectorLength) * _speedScale;
			else
				_motion.speedFactor = 0;

			// Without a camera the speed is still set, but the last direction is left unchanged.
			if (CameraController.instance == null)
				return;

			Vector3 cFw = CameraController.instance.cameraForward;
			// Flattens the camera forward onto the ground plane using its x and z parts.
			Vector2 cameraForward = new Vector2(cFw.x, cFw.z);
			Vector2 dir = Math.Rotate(cameraForward, Vector);
			// Divides out both lengths so moveDirection has roughly unit length. A zero stick
			// gives an infinite k, so the last direction is kept while idle.
			var k = 1.0f / (VectorLength * cameraForward.magnitude);
			if (!float.IsInfinity(k))
				_motion.moveDirection = new Vector3(dir.x * k, 0, dir.y * k);
			base.OnVectorChanged();
		}

		void Update()
		{
			// Unity's Horizontal and Vertical axes are the default source.
			var keyboardVector = new Vector2(
				Input.GetAxis("Horizontal"),
				Input.GetAxis("Vertical"));
			if (ZENRIVAN.NativeServices.PlatformManagement.CurrentDevice.HasQwertyKeyboard)
			{
				// With a QWERTY keyboard, the raw W, A, S and D keys replace the axes, each giving
				// -1, 0 or 1. W+D gives (1, 1), which the clamp below shortens to about (0.707,
				// 0.707).
				keyboardVector.x = (Input.GetKey(KeyCode.A) ? -1 : 0) + (Input.GetKey(KeyCode.D) ? 1 : 0);
				keyboardVector.y = (Input.GetKey(KeyCode.S) ? -1 : 0) + (Input.GetKey(KeyCode.W) ? 1 : 0);
			}

			var clampKeyboardVector = Vector2.ClampMagnitude(keyboardVector, 1);
			var clampVectorTouch = Vector2.ClampMagnitude(VectorTouch, 1);
			// Touch and keyboard are each clamped first and then clamped again as a sum, so both
			// pushing the same way never exceed length 1.
			Vector = Vector2.ClampMagnitude(clampVectorTouch + clampKeyboardVector, 1);
			VectorLength = Mathf.Clamp01(Vector.magnitude);
			OnVectorChanged();
		}

		/// <summary>
		/// Toggles only the direct children, not this GameObject, so Update and the event handlers
		/// keep running.
		/// </summary>
		void SetActive(bool active)
		{
			foreach (Transform child in transform)
			{
				child.gameObject.SetActive(active);
			}
		}
	}
}
