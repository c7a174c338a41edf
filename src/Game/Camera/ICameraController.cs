using System;
using UnityEngine;

namespace Game.Camera
{
	/// <summary>
	/// Exposes the Unity camera plus its position and forward vector for queries.
	/// </summary>
	public interface ICameraController
	{
		UnityEngine.Camera camera { get; }
		Vector3 cameraPosition { get; }
		Vector3 cameraForward { get; }

		/// <summary>
		/// Событие пересчета трасформации 
		/// </summary>
		/// <value>The on transform change event.</value>		
		event Action<int, ICameraController> TransformChangeEvent;
	}
}
