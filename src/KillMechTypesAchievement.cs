/*
 * Counts kills whose target id contains any of the filter strings, so "scout" matches "scout_mk2".
 * With no filter, every kill counts, and a null target is ignored. Progress is stored without
 * reporting.
 */
using Game.Actor;
using Game.Common;
using Game.Weapon;

public class KillMechTypesAchievement : BaseGameAchievement
{
	public KillMechTypesAchievement(string achievementId, int targetCount, params string[] mechTypeIds) : base(achievementId, targetCount)
	{
		_mechTypeIds = mechTypeIds;
	}

	public override void PlayerKillMech(Mech playerMech, Mech targetMech, Weapon killedByPlayerWeapon)
	{
		if (targetMech == null)
			return;
		
		int count = 0;
		if (_mechTypeIds != null && _mechTypeIds.Length > 0)
		{
			foreach (var id in _mechTypeIds)
			{
				if (targetMech.id.Contains(id))
				{
					count++;
					break;
				}
			}
		}
		else
			count ++;
		Add(count);
	}

	private string[] _mechTypeIds;
}
