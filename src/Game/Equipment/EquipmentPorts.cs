/*
 * Stores mount offsets tagged with equipment flags, so one item can sit differently depending on
 * the mount requested.
 */
using UnityEngine;

namespace Game.Equipment
{
	using Utils;
	
	public class EquipmentPorts : MonoBehaviour
    {
        [System.Serializable]
        private struct EquipmentPort
        {
			public Vector3 offset;
			[BitMask(typeof(EquipmentFlags))]
            public EquipmentFlags flags;
        }

        [SerializeField]
        private EquipmentPort[] _ports = new EquipmentPort[0];

        public Vector3 GetMatchedOffset(EquipmentFlags flags)
        {
            for (int i = 0, c = _ports.Length; i < c; i++)
            {
                if ((_ports[i].flags & flags) != 0)
                {
                    // Returns the negated offset of the first port sharing any flag with the
                    // request, so array order settles overlaps.
                    return -_ports[i].offset;
                }
            }

            return Vector3.zero;
        }
    }
}
