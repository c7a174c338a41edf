/*
 * Moves a stick graphic to follow the joystick. On each VectorChangedEvent it places itself at the
 * reported vector scaled by the joystick's MaxRadius in local x and y, keeping z. It subscribes in
 * Start and unsubscribes on destroy.
 */
using UnityEngine;
namespace Game.UI
{
	public class VirtualJoystickPointer : MonoBehaviour
	{
		[SerializeField]
		private VirtualJoystick _joystick;
		[SerializeField]
		private RectTransform _uiBase;
		private Transform _transform;
		private void Start()
		{
			_transform = base.transform;
			_joystick.VectorChangedEvent += new global::System.Action<global::UnityEngine.Vector2>(StickVectorChanged);
		}
		private void OnDestroy()
		{
			if (_joystick != null)
			{
				_joystick.VectorChangedEvent -= new global::System.Action<global::UnityEngine.Vector2>(StickVectorChanged);
			}
			_transform = null;
			_joystick = null;
		}
		private void StickVectorChanged(global::UnityEngine.Vector2 vector)
		{
			global::UnityEngine.Vector3 localPosition = _transform.localPosition;
			// Example: a vector of (0.5, 0) with a MaxRadius of 80 puts the graphic at local x 40,
			// y 0.
			localPosition.x = vector.x * _joystick.MaxRadius;
			localPosition.y = vector.y * _joystick.MaxRadius;
			_transform.localPosition = localPosition;
		}
	}
}
