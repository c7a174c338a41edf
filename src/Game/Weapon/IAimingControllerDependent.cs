/*
 * Write-only hook for handing an aiming controller to a dependent object.
 */
namespace Game.Weapon
{
	public interface IAimingControllerDependent
	{
		IAimingController aimingController { set; }
	}
}
