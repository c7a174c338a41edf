/*
 * Counts matching kills that each come within the kill period of the one before. A slower kill
 * resets the stored progress to 0. With a period of 5 and kills at 2, 4 and 12 seconds, progress
 * goes 1, 2, then 0. Kills that do not match the filter leave the timer unchanged.
 */
using UnityEngine;
using System;
using Game.Actor;
using Game.Common;
using Game.Weapon;

public class KillsInRowAchievement : BaseGameAchievement
{
	private string[] _mechTypeIds;
	private float _killPeriod;

	/// <summary>
	/// The timer starts when the object is created, so the first kill counts only if it comes
	/// within one period of that moment.
	/// </summary>
	private DateTime _lastKillTime = DateTime.Now;
	
	public KillsInRowAchievement(string achievementId, int targetCount, float period, params string[] mechTypeIds) : base(achievementId, targetCount)
	{
		_mechTypeIds = mechTypeIds;
		_killPeriod = period;
	}

	public override void PlayerKillMech(Mech playerMech, Mech targetMech, Weapon killedByPlayerWeapon)
	{
		if (targetMech == null)
			return;
		
		bool mechDetected = false;
		if (_mechTypeIds != null && _mechTypeIds.Length > 0)
		{
			foreach (var id in _mechTypeIds)
			{
				if (targetMech.id.Contains(id))
				{
					mechDetected = true;
					break;
				}
			}
		}
		else
			mechDetected = true;

		if (mechDetected)
		{
			int count = 0;
			
			float dt = (float)(DateTime.Now - _lastKillTime).TotalSeconds;
			if (dt <= _killPeriod)
				count ++;
			_lastKillTime = DateTime.Now;
		
			// A slow kill stores 0, not 1, so it does not start the new streak itself.
			if (count>0)
				Add(count);
			else
				Set(0);
		}			
	}
}
