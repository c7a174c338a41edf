/*
 * Unlocks on a win where the player spawned at least once and no more than the target number of
 * times. With target 2, a win after one or two spawns unlocks it, but not after three. The counter
 * resets at match start and match end.
 */
using UnityEngine;
using Game.Actor;
using Game.Weapon;

public class MaxSpawnsCountAchievement : BaseGameAchievement
{
	private int _spawnCounts = 0;
	
	public MaxSpawnsCountAchievement(string achievementId, int targetSpawnCount) : base(achievementId, targetSpawnCount)
	{
	}

	public override void MatchStarted()
	{
		_spawnCounts = 0;
	}

	public override void MatchFinished(bool win)
	{
		if (win && _spawnCounts > 0 && _spawnCounts <= targetValue)
			Unlock();
		_spawnCounts = 0;
	}

	public override void PlayerActorSpawned()
	{
		_spawnCounts ++;
	}
}
