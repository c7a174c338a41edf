/*
 * Each frame turns the object's forward axis toward the position of the camera that was
 * Camera.main at Start.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    private Transform _targetCameraTransform;
    private Transform _transform;

	private void Start ()
    {
        _transform = transform;
	    _targetCameraTransform = Camera.main.transform;
	}
	
	private void Update ()
	{
	    _transform.forward = _targetCameraTransform.position - _transform.position;
	}
}
