/*
 * Unlocks when the reported position equals the target minus one, so target 1 matches position 0.
 */
using UnityEngine;

public class PlayerBattleResultPosAchievement : BaseGameAchievement
{
	public PlayerBattleResultPosAchievement(string achievementId, int targetPlace) : base(achievementId, targetPlace)
	{
	}

	public override void PlayerTeamResultPosition(int position)
	{	
		if (position == (targetValue - 1))
			Unlock();
	}
}
