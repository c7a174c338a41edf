/*
 * Flags enum of match types, one bit each, so values can be combined with bitwise OR; Unknown is
 * zero.
 */
using System;

namespace Game.Match
{
	[Flags]
	public enum MatchType
	{
		Unknown = 0,
		Single = 1,
		DM = 2,
		TDM = 4,
		KOH = 8,
		TutorialKOH = 16,
		BotKOH = 32,
		SingleTDM = 64,
		KingOfTheHill = 128,
		SingleKingOfTheHill = 256,
		FreeForAll = 512
	}
}
