/*
 * A read-write skin identifier string for objects that can be reskinned.
 */
namespace Game.Actor
{
	public interface ISkinnable
	{
		string SkinId { get; set; }
	}
}
