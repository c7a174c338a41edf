/// <summary>
/// Equipment of a mech; it knows the server id of the inventory item it was made for.
/// </summary>
public class MechEquipment : Game.Equipment.Equipment
{
	public string serverId { get; set; }
}
