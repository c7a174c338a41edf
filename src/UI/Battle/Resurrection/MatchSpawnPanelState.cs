using System;

namespace UI.Battle.Resurrection
{
    /// <summary>
    /// The spawn panel as the resurrection HUD sees it; HUD elements show for a mask of these.
    /// </summary>
    [Flags]
    public enum MatchSpawnPanelState
    {
        SpawnPanelHidden = 1,
        SpawnPanelShowed = 2,
        AllMechsAreDead = 4
    }
}
