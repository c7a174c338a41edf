/*
 * A write-only float input for objects driven by a single value.
 */
namespace Game.Common
{
	public interface IFloatValueDependent
	{
		float floatValue { set; }
	}
}
