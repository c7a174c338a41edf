/*
 * Each frame, points this object's forward opposite to the camera's forward so it faces the
 * camera, falling back to Camera.main.
 */
using UnityEngine;

public class LookAtCam : MonoBehaviour {

	public Camera camera;

	Transform _transform;
	Transform _camTransform;

	void Start () {
		if (camera == null)
			camera = Camera.main;
		_camTransform = camera.transform;
		_transform = transform;
	}
	
	void Update () {
		_transform.forward = -_camTransform.forward;
	}
}
