/*
 * Read-only access to the Unity GameObject behind an object.
 */
using UnityEngine;

namespace Game.Common
{
	public interface IHasGameobject 
	{
		GameObject Gameobject { get; }
	}
}
