/*
 * Screen resolution grades: SD, HD and UHD.
 */
using UnityEngine;

namespace Game.LOD
{
	public enum DeviceResolutionGrade
	{
		SD,
		HD,
		UHD
	}
}
