namespace Game.Equipment
{
	/// <summary>
	/// Equipment made only for the hangar view; it mounts like any other equipment.
	/// </summary>
	public interface IHangarEquipment : IEquipment
	{
	}
}
