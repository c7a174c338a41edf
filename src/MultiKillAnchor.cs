/*
 * Moves the shared multi-kill view under this object's transform when it starts.
 */
using Game.Core;
using UnityEngine;

public class MultiKillAnchor : MonoBehaviour
{
    private void Start()
    {
        MatchContext.MultiKillService.View.Reparent(transform);
    }
}
