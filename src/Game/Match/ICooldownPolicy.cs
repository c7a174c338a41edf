/*
 * Cooldown contract: start a timer by index, or query the cooldown for a mech actor.
 */
using Game.Actor;

namespace Game.Match
{
	public interface ICooldownPolicy
	{
		void StartTimer(int index);
		float GetCooldown(IActor mechActor);
	}
}
