/*
 * A PropertyAttribute with no fields; it carries meaning only by being applied.
 */
using UnityEngine;

namespace Game.Utils
{
	public class LayerEnumAttribute : PropertyAttribute
	{
		public LayerEnumAttribute()
		{
		}
	}
}
