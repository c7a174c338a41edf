/*
 * Write-only contract through which a dependent object is handed an integer value.
 */
namespace Game.Common
{
	public interface IIntValueDependent
	{
		int intValue { set; }
	}
}
