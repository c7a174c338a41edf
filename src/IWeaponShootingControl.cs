/// <summary>
/// A shooting control that adds whether it is currently active.
/// </summary>
public interface IWeaponShootingControl : IWeaponControl
{
	bool isActive { get; } 
}
