using Game.Common;
using Game.Actor;

/// <summary>
/// Handlers can set isStartDenied through the ref to block the ability start.
/// </summary>
public delegate void WillStartAbilityDelegate(ref bool isStartDenied);

/// <summary>
/// A mech's ability as the mech and its UI see it: the name and icon of the enabled one.
/// </summary>
public interface IAbility
{
	string GetAbilityName();

	string GetAbilityIcon();
}
