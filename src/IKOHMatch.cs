/*
 * A team match for King of the Hill that exposes its game and winning score.
 */
using System;
using Game.Match;

public interface IKOHMatch : IMatch, ITeamMatch
{
	KOHGame kohGame { get; }

	int winScoreValue { get; }

	event Action onForceUpdate;
}
