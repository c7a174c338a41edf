using UnityEngine;

namespace Game.Shadows
{
	/// <summary>
	/// Sits on the shadow-casting light and knows the camera the shadows are collected for.
	/// </summary>
	public class ShadowCollector : MonoBehaviour
	{
		public UnityEngine.Camera viewCamera { get; private set; }

		public Light shadowLight { get; private set; }

		public void SetView(UnityEngine.Camera camera, Light light)
		{
			viewCamera = camera;
			shadowLight = light;
		}

		/// <summary>
		/// Only the camera that is set is cleared, so a later camera's view is kept.
		/// </summary>
		public void ClearView(UnityEngine.Camera camera)
		{
			if (viewCamera != camera)
				return;
			viewCamera = null;
			shadowLight = null;
		}
	}
}
