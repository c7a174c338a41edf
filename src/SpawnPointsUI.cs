/*
 * Hides the spawn-points object at start unless the current match provides capture zones and its
 * match type falls inside the inspector bit mask.
 */
using Game.Match;
using Game.Utils;

using UnityEngine;

public class SpawnPointsUI : MonoBehaviour
{
    [SerializeField]
    [BitMask(typeof(MatchType))]
    private MatchType _matchTypeMask;

    private void Start()
    {
        var match = Match.instance;
        var captureZoneProvider = match as ICaptureZonesDependent;
        bool hideIt = captureZoneProvider == null || (_matchTypeMask & match.matchType) == 0;
        if (hideIt)
        {
            gameObject.SetActive(false);
        }
    }
}
