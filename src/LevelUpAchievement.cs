/*
 * Stores the new level as progress, capped at the target level, and reports it at once.
 */
using UnityEngine;

public class LevelUpAchievement : BaseGameAchievement
{
	public LevelUpAchievement(string achievementId, int targetLevel) : base(achievementId, targetLevel)
	{
	}

	public override void PlayerLevelUp(int newLevel)
	{		
		Set(newLevel);
		ReportProgress();
	}
}
