/*
 * Scales ambient light by AmbientMultiplayer only while this camera renders, restoring it
 * afterwards. 0 turns this off, avoiding a division by zero.
 */
using UnityEngine;

public class CameraOverbrightEffect : MonoBehaviour 
{
	public float AmbientMultiplayer = 2;

	void OnPreRender()
	{
		if(AmbientMultiplayer != 0)	RenderSettings.ambientLight *= AmbientMultiplayer;
	}

	void OnPostRender()
	{
		if (AmbientMultiplayer != 0) RenderSettings.ambientLight /= AmbientMultiplayer;
	}

	
}
