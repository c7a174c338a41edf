/*
 * Creates a ShadowController for the attached camera and the default collector's light while the
 * component is enabled, and tears it down on disable or destroy.
 */
using UnityEngine;

namespace Game.Shadows
{
	public class CameraShadows : MonoBehaviour 
	{
		public	ShadowCollector		defaultShadowCollector;

		private ShadowController	_shadowController;
		private UnityEngine.Camera				_camera;
		/// <summary>
		/// Unity calls OnEnable before Start, so this flag keeps OnEnable from activating until
		/// Start has run.
		/// </summary>
		private bool				_isStarted			= false;

		private void Start()
		{
			_isStarted = true;
			Activate();
		}

		private void OnEnable()
		{
			if (_isStarted)
			{
				Activate();
			}
		}

		private void OnDisable()
		{
			Deactivate();
		}

		void OnDestroy()
		{
			// After OnDisable has already cleared the controller, this call only resets the camera
			// field.
			Deactivate();
		}

		private void Activate()
		{
			// Nothing is created without a collector or without a camera on this object.
			if (defaultShadowCollector != null)
			{
				_camera = this.GetComponent<UnityEngine.Camera>();
				if (_camera != null)
				{
					// Пока придётся запустить, дабы осуществить переключение на удвоенное разрешение теней на Unity 5.
					_shadowController = new ShadowController(defaultShadowCollector);
					_shadowController.SetViewCamera(_camera, defaultShadowCollector.GetComponent<Light>());
				}
			}
		}

		private void Deactivate()
		{
			if (_shadowController != null)
			{
				_shadowController.ClearViewCamera(_camera);
				_shadowController.Destroy();
				_shadowController = null;
			}
			_camera = null;
		}

	}
}
