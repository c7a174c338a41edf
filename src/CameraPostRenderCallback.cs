/*
 * Forwards Unity's post-render message from the attached camera to an assignable delegate.
 */
using System;

using UnityEngine;

public class CameraPostRenderCallback : MonoBehaviour
{
	public	Action	OnCameraPostRender;

	public	void	OnPostRender()
	{
		if (OnCameraPostRender != null)
			OnCameraPostRender();
	}

}
