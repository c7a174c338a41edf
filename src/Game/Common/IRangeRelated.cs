/*
 * Read-only contract exposing a float range as min and max values.
 */
namespace Game.Common
{
	public interface IRangeRelated
	{
		float min { get; }
		float max { get; }
	}
}
