/*
 * Read-only access to an object's color as a Color32.
 */
using UnityEngine;

namespace Game.Common
{
	public interface IHasColor
	{
		Color32 color { get; }
	}
}
