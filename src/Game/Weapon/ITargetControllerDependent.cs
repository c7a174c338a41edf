/*
 * Lets an owner hand an implementer its ITargetController through a write-only property.
 */
namespace Game.Weapon
{
	public interface ITargetControllerDependent
	{
		ITargetController targetController { set; }
	}
}
