using Game.Resource;

namespace Game.Actor
{
	/// <summary>
	/// Меха в ангаре должны реализовывать этот интерфейс
	/// </summary>
	public interface IHangarMech : IResource 
	{
		/// <summary>
		/// An offset specific to this mech when it is shown in a garage slot.
		/// </summary>
		float GarageSlotOffset { get; }
	}
}
