/*
 * Keeps at most one configured camera active. Assigning currentCameraIndex activates the camera at
 * that index and deactivates every other listed camera.
 */
using System;
using UnityEngine;

public class CameraSwither : MonoBehaviour
{
	[Serializable]
	public class CameraSwitchConfig
	{
		[Tooltip("Optional")]
		public string name;
		public Camera camera;
		public CameraPathAnimator cameraPathAnimator;
		public KeyCode hotKey;
	}
	
	[SerializeField]
	public CameraSwitchConfig[] camerasList;

	/// <summary>
	/// -1 means no camera is selected. Any index outside the list deactivates every camera.
	/// </summary>
	protected int _currentCameraIndex = -1;
	public int currentCameraIndex
	{
		get
		{
			return _currentCameraIndex;
		}
		set
		{
			SwitchCamera(value);
		}
	}

	protected void Awake()
	{
		// Starts disabled, so Unity does not call LateUpdate until something enables it.
		enabled = false;
	}

	protected void LateUpdate()
	{
	}

	private void SwitchCamera(int newIndex)
	{
		// Repeating the current index does nothing, so cameras toggled by hand are left as they
		// are.
		if (currentCameraIndex == newIndex)
		{
			return;
		}

		for(int i = 0; i < camerasList.Length; i++)
		{
			if(camerasList[i].camera != null)
			{
				camerasList[i].camera.gameObject.SetActive(i == newIndex);
			}
		}

		_currentCameraIndex = newIndex;
	}

	public void FindAllCameras()
	{
	}
}
