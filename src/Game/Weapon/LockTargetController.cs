/*
 * Adds a manual lock to the base target controller. While locked, aim detection keeps the current
 * target as long as it still passes TestTarget; otherwise it drops the lock and falls back to the
 * base detection. The first LockTarget call locks onto the current target, and later calls cycle
 * to another member of a different team inside the green zone. The preferred pick is the nearest
 * one that is at least as far away as the current target. SetLockState widens the green-zone
 * threshold while locked, restores the original value on unlock, and raises LockStateChange each
 * time.
 */
using Game.Team;
using System;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Game.Weapon
{
	public class LockTargetController : TargetController
	{
		public Boolean isLocked;

		protected Single _greenZoneLockAimThreshold = 3f;

		protected Single _origGreenZoneAutoAimThreshold = 1f;

		public LockTargetController(TargetController.Config config) : base(config)
		{
			// Keeps the configured threshold so SetLockState can restore it on unlock.
			this._origGreenZoneAutoAimThreshold = this._greenZoneThreshold;
		}

		protected override void DetectAimTarget()
		{
			if (this.isLocked)
			{
				Single angle = 0f;
				Single distance = Single.MaxValue;
				if (this.TestTarget(this.target, null, ref angle, ref distance, false))
				{
					return;
				}
				this.SetLockState(false);
			}
			base.DetectAimTarget();
		}

		public void LockTarget()
		{
			if (this._target == null)
			{
				return;
			}
			if (!this.isLocked)
			{
				this.SetLockState(true);
			}
			else
			{
				Game.Team.Team ownTeam = (Game.Actor.PlayerActor.instance as Game.Team.ITeamMember).Team;
				if (ownTeam == null)
				{
					return;
				}
				Single currentAngle = 0f;
				Single currentDistance = Single.MaxValue;
				// Fills currentDistance, which is the lower bound for choosing the next target
				// outward.
				this.TestTarget(this._target, null, ref currentAngle, ref currentDistance, false);
				IAimTarget closestTarget = null;
				Single closestDistance = Single.MaxValue;
				IAimTarget nextTarget = null;
				Single nextDistance = Single.MaxValue;
				// Visits each team reached through next until the chain comes back to the player's
				// own team.
				for (Game.Team.Team team = ownTeam.next; team != ownTeam; team = team.next)
				{
					ReadOnlyCollection<Game.Team.ITeamMember> members = team.Members;
					for (Int32 j = 0; j < members.Count; j++)
					{
						Single candidateAngle = 0f;
						Single candidateDistance = Single.MaxValue;
						IAimTarget candidate = members[j] as IAimTarget;
						if (!object.ReferenceEquals(candidate, this._target) && this.TestTarget(candidate, null, ref candidateAngle, ref candidateDistance, false) && candidateAngle <= this.greenZoneThreshold)
						{
							// Candidates at or beyond the current target's distance compete to be
							// the next step outward.
							if (candidateDistance >= currentDistance && candidateDistance < nextDistance)
							{
								nextDistance = candidateDistance;
								nextTarget = candidate;
							}
							if (candidateDistance < closestDistance)
							{
								closestDistance = candidateDistance;
								closestTarget = candidate;
							}
						}
					}
					// If no farther candidate exists, selection wraps to the closest one; e.g.
					// with the current target at 20 and others at 10 and 15, the target becomes
					// the one at 10.
					if (nextTarget == null)
					{
						nextTarget = closestTarget;
					}
				}
				if (nextTarget != null && nextTarget != this.target)
				{
					this.target = nextTarget;
				}
			}
		}

		public event Action<Boolean> LockStateChange;

		private void SetLockState(Boolean lockTarget)
		{
			this.isLocked = lockTarget;
			// While locked, the wider lock threshold applies, which lets the locked target stay
			// valid at larger angles.
			this._greenZoneThreshold = (!lockTarget ? this._origGreenZoneAutoAimThreshold : this._greenZoneLockAimThreshold);
			Scripts.Utils.Extensions.SafeInvoke<Boolean>(this.LockStateChange, lockTarget);
		}

		public void UnlockTarget()
		{
			// Returning early here keeps LockStateChange from firing when nothing changes.
			if (!this.isLocked)
			{
				return;
			}
			this.SetLockState(false);
		}
	}
}
