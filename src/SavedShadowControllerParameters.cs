/*
 * A camera and light pair kept together as saved shadow controller parameters.
 */
using UnityEngine;

public struct SavedShadowControllerParameters
{
	public Camera _camera;
	public Light _light;
}
