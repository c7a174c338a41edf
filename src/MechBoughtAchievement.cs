
/// <summary>
/// Counts mech purchases whose TypeId exactly equals one of the filter ids, or every purchase when
/// there is no filter. A null mech is ignored. Progress is saved and reported at once.
/// </summary>
public class MechBoughtAchievement : BaseGameAchievement
{
	private string[] _mechTypeIds;

	public MechBoughtAchievement(string achievementId, int targetCount, params string[] mechTypeIds) : base(achievementId, targetCount)
	{
		_mechTypeIds = mechTypeIds;
	}

	public override void MechBought(MechFullInfo mech)
	{
		if (mech == null)
			return;
		
		int count = 0;
		if (_mechTypeIds != null && _mechTypeIds.Length > 0)
		{
			foreach (var id in _mechTypeIds)
			{
				if (mech.TypeId == id)
				{
					count++;
					break;
				}
			}
		}
		else
			count++;
		Add(count);
		ReportProgress();
	}
}
