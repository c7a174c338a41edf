using System.Collections.Generic;
using UnityEngine;

namespace Game.Environment
{
	/// <summary>
	/// The map zones of an offline match: the zones keep their own actors, and nobody else has to
	/// hear of it, so the controller only holds them while the match lives.
	/// </summary>
	public class MapZonesLocalController : MonoBehaviour, IMapZonesController
	{
		private readonly List<MapZone> _zones = new List<MapZone>();

		public IList<MapZone> zones { get { return _zones; } }

		public void AddZones(MapZone[] zones)
		{
			if (zones == null)
				return;
			for (int i = 0; i < zones.Length; i++)
			{
				if (zones[i] != null && !_zones.Contains(zones[i]))
					_zones.Add(zones[i]);
			}
		}

		private void OnDestroy()
		{
			_zones.Clear();
		}
	}
}
