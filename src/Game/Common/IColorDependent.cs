/*
 * A write-only color input, given as a Color32, for objects driven by a color.
 */
using UnityEngine;

namespace Game.Common
{
	public interface IColorDependent
	{
		Color32 color { set; }
	}
}
