using UnityEngine;

namespace Game.Shadows
{
	/// <summary>
	/// Binds a view camera and its light to a shadow collector for as long as the controller
	/// lives.
	/// </summary>
	public class ShadowController
	{
		private ShadowCollector _collector;
		private UnityEngine.Camera _camera;

		public ShadowController(ShadowCollector collector)
		{
			_collector = collector;
		}

		public void SetViewCamera(UnityEngine.Camera camera, Light light)
		{
			if (_collector == null)
				return;
			_camera = camera;
			_collector.SetView(camera, light);
		}

		public void ClearViewCamera(UnityEngine.Camera camera)
		{
			if (_collector != null)
				_collector.ClearView(camera);
			if (_camera == camera)
				_camera = null;
		}

		public void Destroy()
		{
			if (_collector != null && _camera != null)
				_collector.ClearView(_camera);
			_collector = null;
			_camera = null;
		}
	}
}
