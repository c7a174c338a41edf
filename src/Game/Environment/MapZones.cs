/*
 * On Start, keeps the zone root active only if a match exists, its matchType shares a bit with
 * _matchTypeMask and it implements IMatchWithMapZones; the zones are then passed to its
 * MapZonesController, otherwise the object is deactivated.
 */
using Game.Match;
using UnityEngine;

namespace Game.Environment
{
    [AddComponentMenu("Game/Environment/Zones Root")]
    public class MapZones : MonoBehaviour
    {
        [SerializeField] [Game.Utils.BitMask(typeof(Game.Match.MatchType))] private MatchType _matchTypeMask;
        [SerializeField] private MapZone[] _zones = new MapZone[0];

        private void Start()
        {
            var match = Match.Match.instance;

            var enabled = match != null && (_matchTypeMask & match.matchType) != 0;

            var zonesSetuped = match as IMatchWithMapZones;
            enabled = enabled && zonesSetuped != null;

            gameObject.SetActive(enabled);

            if (enabled)
            {
                zonesSetuped.MapZonesController.AddZones(_zones);
            }
        }
    }
}
