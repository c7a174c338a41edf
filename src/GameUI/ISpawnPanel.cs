using System;
using System.Collections.Generic;
using Game.Core;

namespace GameUI
{
    /// <summary>
    /// The battle's robot choice panel as SpawnController drives it.
    /// </summary>
    public interface ISpawnPanel : IBattleView
    {
        event Action<int> RobotSelectedEvent;

        event Action ActiveBuffsClickedEvent;

        event Action CancelSpawnPrepareEvent;

        event Action CancelPointSelectEvent;

        void SetActors(List<MechDataWrapper> actors, bool showAfterSet, Action onFinished = null);

        void SetCancelButtonState(bool state);

        void SetAutospawnTimer(int slot, long autospawnAt);
    }

    /// <summary>
    /// What tests read of the spawn panel: its robot slot views.
    /// </summary>
    public interface ISpawnPanelForTest
    {
        SpawnElementView[] SpawnElementsView { get; }
    }
}
