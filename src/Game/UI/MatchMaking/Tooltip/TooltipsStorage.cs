/*
 * ScriptableObject asset wrapping a serialized Tooltip array; TooltipsLength and the indexer read
 * the array directly, so an out-of-range index throws.
 */
using UnityEngine;

namespace Game.UI.MatchMaking.Tooltip
{
	public class TooltipsStorage : ScriptableObject
	{
		[SerializeField]
		private Tooltip[] tooltips;

		public int TooltipsLength
		{
			get
			{
				return this.tooltips.Length;
			}
		}

		public Tooltip this[int index]
		{
			get
			{
				return this.tooltips[index];
			}
		}
	}
}
