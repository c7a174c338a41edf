/*
 * Serializable settings record for one matchmaking tooltip: a tag, two display flags, a count and
 * three enum fields, each marked with the BitMask attribute of its own enum type.
 */
using System;
using Game.Utils;

namespace Game.UI.MatchMaking.Tooltip
{
	[Serializable]
	public class Tooltip
	{
		public string tag;

		public bool showPanel;

		public bool showShield;

		public int MustShowCount;

		[BitMask(typeof(TooltipGameMode))]
		public TooltipGameMode mode;

		[BitMask(typeof(TooltipCustomRequirements))]
		public TooltipCustomRequirements requirements;

		[BitMask(typeof(TooltipMatchMakingType))]
		public TooltipMatchMakingType matchMakingType;
	}
}
