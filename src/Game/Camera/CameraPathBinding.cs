/*
 * Unity-serializable pairing of a KeyCode with a CameraPathAnimator.
 */
using System;
using UnityEngine;

namespace Game.Camera
{
	[Serializable]
	public struct CameraPathBinding
	{
		public KeyCode keyCode;
		public CameraPathAnimator cameraPathAnimator;
	}
}
