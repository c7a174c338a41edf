/*
 * Write-only contract for receiving a float range as separate min and max values.
 */
namespace Game.Common
{
	public interface IRangeDependent
	{
		float min { set; }
		float max { set; }
	}
}
