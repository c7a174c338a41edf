/*
 * Finds a Camera among its children on first use and caches it.
 */
using UnityEngine;

public class CameraSpawnPosition : MonoBehaviour
{
	private Camera _camera;
	private Camera camera
	{
		get
		{
			if (_camera == null)
			{
				_camera = gameObject.GetComponentInChildren<Camera>();
			}
			return _camera;
		}
	} 

	public void SetSpawnCamera()
	{
	}
	
}
