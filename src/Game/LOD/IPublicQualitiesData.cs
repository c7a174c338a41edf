/*
 * Quality settings data: FPS bounds, a switch cooldown, the quality list and client properties.
 */
using System.Collections.Generic;

namespace Game.LOD
{
	public interface IPublicQualitiesData
	{
		float MinFps { get; }
		float MaxFps { get; }
		float QualitySwitchCooldown { get; }
		List<SerializableQuality> Settings { get; }
		ClientProps ClientProps { get; }
	}
}
