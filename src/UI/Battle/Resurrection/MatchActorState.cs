using System;

namespace UI.Battle.Resurrection
{
    /// <summary>
    /// The player's actor as the resurrection HUD sees it; HUD elements show for a mask of these.
    /// </summary>
    [Flags]
    public enum MatchActorState
    {
        MatchNotStarted = 1,
        ActorIsAlive = 2,
        ActorIsDead = 4
    }
}
