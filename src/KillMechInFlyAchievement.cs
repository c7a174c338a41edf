/*
 * Counts kills of targets whose MechDynamics reports them as not grounded. When filter ids are
 * given, the target id must also contain one of them as a substring. Targets with no MechDynamics
 * never count. Progress is stored but not reported here.
 */
using Common;
using UnityEngine;
using Game.Actor;
using Game.Common;
using Game.Weapon;

public class KillMechInFlyAchievement : BaseGameAchievement
{
	private string[] _mechTypeIds;

	public KillMechInFlyAchievement(string achievementId, int targetCount, params string[] mechTypeIds) : base(achievementId, targetCount)
	{
		_mechTypeIds = mechTypeIds;
	}

	public override void PlayerKillMech(Mech playerMech, Mech targetMech, Weapon killedByPlayerWeapon)
	{
		if (targetMech == null)
			return;
		
		int count = 0;

		MechDynamics dynamics = Iface.FindIface<MechDynamics>(targetMech);
		if (dynamics != null && !dynamics.isGrounded)
		{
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
				count++;		
		}
			
		Add(count);
	}
}
