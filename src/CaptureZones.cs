/*
 * At Start, hands the scene's capture zones to the current match, but only when the match accepts
 * zones and its type is in the mask. The zones of the first set are activated and then assigned to
 * the match, whose setter builds their controllers and event hooks.
 */
using Game.Match;
using Game.Utils;

using UnityEngine;

public class CaptureZones : MonoBehaviour
{
    [SerializeField]
    [BitMask(typeof(MatchType))]
    private MatchType _matchTypeMask = 0;

    [SerializeField]
    private CaptureZoneSet[] _captureZoneSets;   

    void Start()
    {
        IMatch match = Match.instance;

        ICaptureZonesDependent dependent = match as ICaptureZonesDependent;
        if (dependent != null && (_matchTypeMask & match.matchType) != 0)
        {
            // set only first set
            var setIndex = 0;
            // Only index 0 is used, so at least one set must be configured for matching match
            // types.
            var zones = _captureZoneSets[setIndex].captureZones;
            for (var i = 0; i < zones.Length; i++)
                zones[i].gameObject.SetActive(true);
            dependent.captureZones = zones;
        }
    }

    public MatchType matchTypeMask
    {
        get { return _matchTypeMask; }
    }

    public CaptureZoneSet[] captureZoneSets
    {
        get { return _captureZoneSets; }
    }

    [System.Serializable]
    public class CaptureZoneSet
    {
        [SerializeField]
        public CaptureZone[] captureZones;
    }
}
