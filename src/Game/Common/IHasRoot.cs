/*
 * Read-only access to an object's root Transform.
 */
using UnityEngine;

namespace Game.Common
{
	public interface IHasRoot 
	{
		Transform root { get; }
	}
}
