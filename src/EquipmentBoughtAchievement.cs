
/// <summary>
/// Counts purchases whose TypeId contains one of the ids, or every purchase when no ids are given.
/// Progress is reported immediately.
/// </summary>
public class EquipmentBoughtAchievement : BaseGameAchievement
{
	private string[] _equipmentTypeIds;

	public EquipmentBoughtAchievement(string achievementId, int targetCount, params string[] equipmentTypeIds) : base(achievementId, targetCount)
	{
		_equipmentTypeIds = equipmentTypeIds;
	}

	public override void EquipmentBought(EquipmentFullInfo equipment)
	{
		if (equipment == null)
			return;
		
		int count = 0;
		if (_equipmentTypeIds != null && _equipmentTypeIds.Length > 0)
		{
			foreach (var id in _equipmentTypeIds)
			{
				if (equipment.TypeId.Contains(id))
				{
					count++;
					break;
				}
			}
		}
		else
			count++;
		// Add skips the write when count is 0, but the report still runs.
		Add(count);
		ReportProgress();
	}
}
