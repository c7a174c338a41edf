using Game.Common;
using Game.Actor;

/// <summary>
/// Handlers can set isStartDenied through the ref to block the ability start.
/// </summary>
public delegate void WillStartAbilityDelegate(ref bool isStartDenied);

namespace Game.Abilities
{
	public enum AbilityStateWithDurationType
	{
		Unknown,
		Fixed,
		Duration,
		Cooldown
	}
}
