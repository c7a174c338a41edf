/*
 * Exposes the Unity Rigidbody that backs an object's physics.
 */
using UnityEngine;

namespace Game.Actor
{
	public interface IPhysical
	{
		Rigidbody rigidbody { get; }
	}
}
