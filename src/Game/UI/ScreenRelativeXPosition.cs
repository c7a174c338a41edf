/*
 * Keeps this object's local x proportional to the screen aspect ratio, plus a fixed offset. It
 * recomputes in Awake, whenever either value is set, and on each screen size change that the touch
 * dispatcher reports.
 */
using UnityEngine;
namespace Game.UI
{
	public class ScreenRelativeXPosition : MonoBehaviour
	{
		[SerializeField]
		private float _relativeX;
		[SerializeField]
		private float _offsetX;
		public float relativeX
		{
			get
			{
				return _relativeX;
			}
			set
			{
				_relativeX = value;
				UpdatePosition(Screen.width, Screen.height);
			}
		}
		public float offsetX
		{
			get
			{
				return _offsetX;
			}
			set
			{
				_offsetX = value;
				UpdatePosition(Screen.width, Screen.height);
			}
		}
		private void Awake()
		{
			UpdatePosition(Screen.width, Screen.height);
		}
		private void Start()
		{
			TouchDispatcher.instance.screenSizeChangedEvent += UpdatePosition;
		}
		private void OnDestroy()
		{
			// The dispatcher may already be gone during teardown, so unsubscribing is skipped
			// then.
			if (TouchDispatcher.instance != null)
			{
				TouchDispatcher.instance.screenSizeChangedEvent -= UpdatePosition;
			}
		}
		private void UpdatePosition(int screenWidth, int screenHeight)
		{
			float aspectRatio = (float)screenWidth / (float)screenHeight;
			Vector3 localPosition = base.transform.localPosition;
			// Example: relativeX 0.5 on a 1920×1080 screen (aspect about 1.778) with offset 0.1
			// gives x of about 0.989.
			localPosition.x = _relativeX * aspectRatio + _offsetX;
			base.transform.localPosition = localPosition;
		}
	}
}
