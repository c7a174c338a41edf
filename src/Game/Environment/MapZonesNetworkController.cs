using System.Collections.Generic;
using Game.Actor;

namespace Game.Environment
{
	/// <summary>
	/// The map zones of an online match: when the local player's actor enters or leaves a zone,
	/// the room is told through the match's photon view; ResendActorPresence tells it again of
	/// every zone the actor is in (after a reconnect).
	/// </summary>
	public class MapZonesNetworkController : IMapZonesController
	{
		public const string ZonePresenceRpc = "MapZoneActorPresence";

		private readonly List<MapZone> _zones = new List<MapZone>();
		private PhotonView _photonView;

		public void SetPhotonView(PhotonView photonView)
		{
			_photonView = photonView;
		}

		public void AddZones(MapZone[] zones)
		{
			if (zones == null)
				return;
			for (int i = 0; i < zones.Length; i++)
			{
				var zone = zones[i];
				if (zone == null || _zones.Contains(zone))
					continue;
				_zones.Add(zone);
				zone.actorEnter += OnActorEnter;
				zone.actorExit += OnActorExit;
			}
		}

		public void ResendActorPresence(IActor actor)
		{
			if (actor == null)
				return;
			for (int i = 0; i < _zones.Count; i++)
			{
				if (_zones[i] != null && _zones[i].HasActor(actor))
					SendPresence(_zones[i], true);
			}
		}

		public void Destroy()
		{
			for (int i = 0; i < _zones.Count; i++)
			{
				if (_zones[i] == null)
					continue;
				_zones[i].actorEnter -= OnActorEnter;
				_zones[i].actorExit -= OnActorExit;
			}
			_zones.Clear();
			_photonView = null;
		}

		private void OnActorEnter(MapZone zone, IActor actor)
		{
			// Each client reports its own actor only.
			if (actor == PlayerActor.instance)
				SendPresence(zone, true);
		}

		private void OnActorExit(MapZone zone, IActor actor)
		{
			if (actor == PlayerActor.instance)
				SendPresence(zone, false);
		}

		private void SendPresence(MapZone zone, bool isInside)
		{
			if (_photonView == null)
				return;
			_photonView.RPC(ZonePresenceRpc, PhotonTargets.MasterClient, zone.Id, isInside);
		}
	}
}
