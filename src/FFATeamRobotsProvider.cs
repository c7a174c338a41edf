/*
 * Keeps the inherited member limit in step with a free-for-all match by resetting it each time the
 * match reports new custom parameters.
 */
using Game.Match;
using UnityEngine;

public class FFATeamRobotsProvider : TeamRobotsProvider
{
    private FreeForAllMatch _match;

    public FFATeamRobotsProvider()
    {
    }

    protected override void Start()
    {
        base.Start();
        _match = Game.Match.Match.instance as FreeForAllMatch;
        if (_match != null)
        {
            _match.CustomParamsUpdated += OnCustomParamsUpdated;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_match != null)
        {
            _match.CustomParamsUpdated -= OnCustomParamsUpdated;
        }
    }

    private void OnCustomParamsUpdated()
    {
        // The limit is one below the match's maximum team size, so a maximum of 8 gives a limit of
        // 7.
        SetMaxMemberCount(Game.Match.Match.instance.MaxTeamSize - 1);
    }
}
