/*
 * Contract for adding a batch of map zones from an array.
 */
namespace Game.Environment
{
	public interface IMapZonesController
	{
		void AddZones(MapZone[] zones);
	}
}
