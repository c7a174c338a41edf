/*
 * Counts finished matches by outcome: Wins counts wins, Loses counts losses and Both counts every
 * match. An outcome that does not count gives Add(0), which does nothing. Progress is not reported
 * here.
 */
using UnityEngine;

public class MatchFinishedAchievement : BaseGameAchievement
{
	public enum FinishEndTypes
	{
		Wins,
		Loses,
		Both
	}
	
	private FinishEndTypes _countType;

	public MatchFinishedAchievement(string achievementId, int targetFinishCount, FinishEndTypes countType) : base(achievementId, targetFinishCount)
	{
		_countType = countType;
	}

	public override void MatchFinished(bool win)
	{
		int count = 0;
		switch (_countType)
		{
			case FinishEndTypes.Wins:
				if (win)
					count++;
				break;
			case FinishEndTypes.Loses:
				if (!win)
					count++;
				break;
			case FinishEndTypes.Both:
				count++;
				break;
		}

		Add(count);
	}
}
