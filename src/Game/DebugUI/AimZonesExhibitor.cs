/*
 * Debug overlay that passes two widths to the image's shader, each as a fraction of the main
 * camera's field of view: the target controller's green zone threshold, and half of its horizontal
 * detection angle. It follows the player's TargetController through PlayerActor change events and
 * re-reads the main camera on scene changes. While either is missing, it disables both the image
 * and itself.
 */
using System;
using Game.Actor;
using Game.Common;
using Game.LOD;
using Game.Weapon;
using UnityEngine;
using UnityEngine.UI;

namespace Game.DebugUI
{
	public class AimZonesExhibitor : MonoBehaviour
	{
		[SerializeField]
		private Image _image;

		private int _rightWidthHash;

		private int _middleWidthHash;

		private Material _material;

		private TargetController _targetController;

		private UnityEngine.Camera _camera;

        private void Awake()
		{
			this._rightWidthHash = Shader.PropertyToID("_RightWidth");
			this._middleWidthHash = Shader.PropertyToID("_MiddleWidth");
			// Gives this image its own material copy, so the SetFloat calls below do not change
			// the shared material.
			this._material = new Material(this._image.material);
			this._image.material = this._material;
			this._camera = UnityEngine.Camera.main;
			PlayerActor.InstanceChangedEvent += new Action<Game.Actor.IActor>(this.OnPlayerChange);
			// The event only reports later changes, so the current player is applied here.
			this.OnPlayerChange(PlayerActor.instance);
			UnityEngine.SceneManagement.SceneManager.activeSceneChanged += new UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.Scene>(OnSceneChanged);
		}

		private void LateUpdate()
		{
			// The camera can vanish between scenes; when none is found, this frame is skipped.
			if (this._camera == null)
			{
				this._camera = UnityEngine.Camera.main;
				if (this._camera == null)
				{
					return;
				}
			}
			// The detection cone cosine becomes degrees, and halving gives
			// the angle on each side. Example: cos 0.5 gives 60 degrees, so 30.
			this._material.SetFloat(this._rightWidthHash, this._targetController.greenZoneThreshold / this._camera.fieldOfView);
			float angle = Mathf.Acos(this._targetController.cosTargetDetectionHorizontalAngle);
			angle = angle / Mathf.Deg2Rad / 2f;
			// Dividing by fieldOfView turns degrees into a fraction, e.g. 30 degrees in a 60
			// degree view gives 0.5.
			this._material.SetFloat(this._middleWidthHash, angle / this._camera.fieldOfView);
		}

		private void OnDestroy()
		{
			PlayerActor.InstanceChangedEvent -= new Action<Game.Actor.IActor>(this.OnPlayerChange);
			UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= new UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.Scene>(OnSceneChanged);
		}

		private void OnPlayerChange(Game.Actor.IActor player)
		{
			this._targetController = null;
			if (player != null)
			{
				// If the found interface is not a TargetController, the cast yields null and
				// CheckForEnabled turns the overlay off.
				this._targetController = Iface.FindIface<ITargetController>(player) as TargetController;
			}
			this.CheckForEnabled();
		}

		private void OnSceneChanged(UnityEngine.SceneManagement.Scene prevScene, UnityEngine.SceneManagement.Scene activeScene)
		{
			this._camera = UnityEngine.Camera.main;
			this.CheckForEnabled();
		}

		private void CheckForEnabled()
		{
			bool hasTargetAndCamera = (this._targetController == null ? false : this._camera != null);
			this._image.enabled = hasTargetAndCamera;
			// Disabling the component stops LateUpdate, so the material is never fed while data is
			// missing.
			base.enabled = hasTargetAndCamera;
		}
	}
}
