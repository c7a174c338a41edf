/*
 * Contract for objects that expose a parameterless Start entry point.
 */
namespace Game.Common
{
	public interface IStartable
	{
		void Start();
	}
}
