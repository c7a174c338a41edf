/*
 * Device performance tiers crossed with SD, HD and UHD resolution grades.
 */
using UnityEngine;

namespace Game.LOD
{
	public enum AndroidDevicePerformance
	{
		Lowend,
		MidEnd,
		HighEnd,
		LowEndHD,
		MidEndHD,
		HighEndHD,
		LowEndUHD,
		MidEndUHD,
		HighEndUHD
	}
}
