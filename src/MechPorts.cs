using UnityEngine;

/// <summary>
/// The equipment slots of a mech model (mount points, kinds and sides); when present it takes
/// the place of the mech's own slot config.
/// </summary>
public class MechPorts : MonoBehaviour
{
	public MechEquipmentSlotCollection.Config ports;
}
