/*
 * Counts player kills by weapon. With filter ids, a kill counts when the equipment found from the
 * weapon has an id exactly equal to one of them. With no filter, every kill with a weapon counts.
 * A null weapon or no match adds nothing. Progress is only stored here, not reported.
 */
using UnityEngine;
using Game.Actor;
using Game.Common;
using Game.Weapon;


public class KillByWeaponsAchievement : BaseGameAchievement
{
	private string[] _weaponTypeIds;

	public KillByWeaponsAchievement(string achievementId, int targetCount, params string[] weaponTypeIds) : base(achievementId, targetCount)
	{
		_weaponTypeIds = weaponTypeIds;
	}

	public override void PlayerKillMech(Mech playerMech, Mech targetMech, Weapon killedByPlayerWeapon)
	{
		if (killedByPlayerWeapon == null)
			return;
		
		int count = 0;
		if (_weaponTypeIds != null && _weaponTypeIds.Length > 0)
		{
			// Takes the nearest Equipment on the weapon's own object or its parents.
			Game.Equipment.Equipment equipment = killedByPlayerWeapon.gameObject.GetComponentInParent<Game.Equipment.Equipment>();
			if (equipment != null)
			{
				foreach (var id in _weaponTypeIds)
				{
					if (equipment.id == id)
					{
						count++;
						break;
					}
				}
			}
		}
		else
			count ++;
		Add(count);
	}
}
