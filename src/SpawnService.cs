/*
 * Drives the respawn flow in battle. When the player's actor is lost during an active match, it
 * waits a short delay and then opens the map or spawn panel, or the spectator or exit view when no
 * spawn is possible. The player picks a point and a mech slot, optionally confirms, and
 * SpawnPanelUtilities.SpawnSlot receives the slot and point name. The selected point and slot are
 * shared state, cleared after a spawn, a cancel or a lost beacon. The map, spawn and confirm
 * presenters must be registered before the flow runs.
 */
using UnityEngine;

using Game.Actor;
using Game.Core;
using GameUI;
using Game.Mail;
using Game.Match;
using Game.Utils;

using BattleMechs.Client.Api.V1.Matchmaking2;


public class SpawnService : Service, IMailSubscriber<ZoneStateChanged>
{
    /// <summary>
    /// Point and slot sentinels: -1 means nothing selected, and 99 is the base point, sent by name
    /// as "base". Because the invalid and no-select indices are both -1, PointNoSelect is rejected
    /// as invalid at spawn time.
    /// </summary>
    public const int MATCH_INVALID_POINT_INDEX = -1;
    public const int MATCH_BASE_SPAWN_POINT_INDEX = 99;
    public const string MATCH_DEFAULT_POINT_NAME = "base";
    public const int NO_POINT_SELECT_INDEX = -1;

    /// <summary>
    /// The persisted counter stays below this limit in practice, so the confirmation view appears
    /// on every slot pick made while the player still has an actor.
    /// </summary>
    public const int MaxConfirmationsCount = int.MaxValue;

    private const string SpawnErrorLocKey = "combat/spawn_error";
    private const string ConfirmationCounterPlayerPrefsKey = "BattleChangeMechConfirmationCounterKey";

    public static readonly MapPoint PointNoSelect = new MapPoint() { PointIndex = NO_POINT_SELECT_INDEX };
    public static readonly MapPoint PointBase = new MapPoint() { PointIndex = MATCH_BASE_SPAWN_POINT_INDEX };

    private const float UiAfterDestructionDelay = 1.5f;

    GameMode _gameMode;

    bool _needToStartFlow;
    Coroutine _showCoroutine;
    int _selectedSlot;

    private MapPanelPresenter _mapPanelPresenter;
    private SpawnController _spawnPanelPresenter;
    private BattleChangeMechConfirmPresenter _battleChangeMechConfirmPresenter;

    /// <summary>
    /// Kept in PlayerPrefs, so the count carries over between matches.
    /// </summary>
    public static int CurrentConfirmationsCount
    {
        get { return PlayerPrefs.GetInt(ConfirmationCounterPlayerPrefsKey, 0); }
        set { PlayerPrefs.SetInt(ConfirmationCounterPlayerPrefsKey, value); }
    }

    public MapPoint SelectedPointData { get; private set; }

    /// <summary>
    /// Name passed to the spawn request: "base" for the base point, otherwise the index as text, so
    /// index 3 gives "3".
    /// </summary>
    public string SelectedPointName
    {
        get
        {
            return SelectedPointData.PointIndex == MATCH_BASE_SPAWN_POINT_INDEX ? MATCH_DEFAULT_POINT_NAME : SelectedPointData.PointIndex.ToString();
        }
    }

    public override void Begin()
    {
        MailMessenger.Subscribe(this);
        PlayerActor.InstanceChangedEvent += OnActorChanged;

        SelectedPointData = PointNoSelect;
    }

    public override void End()
    {
        _mapPanelPresenter = null;
        _spawnPanelPresenter = null;
        _battleChangeMechConfirmPresenter = null;

        MailMessenger.Unsubscribe<ZoneStateChanged>(this);
        PlayerActor.InstanceChangedEvent -= OnActorChanged;

        StopShowDelayedPanelCoroutine();
    }

    /// <summary>
    /// Stores the point, then opens the spawn panel for the slot choice.
    /// </summary>
    public void PointSelected(MapPoint pointData)
    {
        SelectedPointData = pointData;
        MatchContext.BattleViewsNavigator.Show<SpawnPanel>();
    }

    /// <summary>
    /// When preset switching is unlocked, the current preset is first fixed as final and applied to
    /// the match. A slot that can't be selected is logged and rejected. With a live actor, the
    /// change-mech confirmation view opens and the counter increases; without one, the spawn
    /// proceeds straight to SpawnSelectedMechConfirmed.
    /// </summary>
    public void SlotSelected(int slot)
    {
        if (MatchContext.MatchPresetsService.IsPresetSwitchUnlocked())
        {
            MatchContext.MatchPresetsService.SetCurrentPresetAsFinal();
            Match.instance.SelectMechsPreset(MatchContext.MatchPresetsService.ActivePreset);
        }

        if (!SpawnPanelUtilities.IsSlotAvailableForSelection(slot))
        {
            Debug.LogErrorFormat("[SpawnService] Try to select dead slot slot={0}", slot);
            return;
        }

        _selectedSlot = slot;

        int count = CurrentConfirmationsCount;

        if (PlayerActor.instance != null && count < MaxConfirmationsCount)
        {
            MatchContext.BattleViewsNavigator.Show<BattleChangeMechConfirmView>();
            ++count;
            CurrentConfirmationsCount = count;
        }
        else
        {
            SpawnSelectedMechConfirmed();
        }
    }

    /// <summary>
    /// When the map isn't used, the point is forced to base. All battle views are hidden before
    /// validation, so a rejected request still closes them. Both selections reset to -1 after a
    /// spawn, so a repeated call without a new slot is rejected.
    /// </summary>
    public void SpawnSelectedMechConfirmed()
    {
        if (!ShouldShowMap())
        {
            SelectedPointData = PointBase;
        }

        MatchContext.BattleViewsNavigator.HideAll();

        if (SelectedPointData.PointIndex == MATCH_INVALID_POINT_INDEX || _selectedSlot == NO_POINT_SELECT_INDEX)
        {
            Debug.LogErrorFormat("[SpawnService] SpawnSlot denied wrong data, pointIndex={0}, slot = {1}", SelectedPointData, _selectedSlot);
            return;
        }

        SpawnPanelUtilities.SpawnSlot(_selectedSlot, SelectedPointName);

        SelectedPointData = PointNoSelect;
        _selectedSlot = NO_POINT_SELECT_INDEX;
    }

    /// <summary>
    /// Hides only the spawn panel and clears the point; the chosen slot is kept.
    /// </summary>
    public void CancelPointSelect()
    {
        _spawnPanelPresenter.HidePanel();
        SelectedPointData = PointNoSelect;
    }

    /// <summary>
    /// Acts only while the player has an actor: it hides all three spawn views and clears both
    /// selections.
    /// </summary>
    public void CancelSpawnPrepare()
    {
        if (PlayerActor.instance == null)
        {
            return;
        }

        _spawnPanelPresenter.HidePanel();
        _mapPanelPresenter.HidePanel();
        _battleChangeMechConfirmPresenter.Hide();

        SelectedPointData = PointNoSelect;
        _selectedSlot = NO_POINT_SELECT_INDEX;
    }

    /// <summary>
    /// Shows the spawn error notification and, if the player still has no actor, restarts the flow
    /// so another choice can be made.
    /// </summary>
    public void OnServerSpawnError()
    {
        MailMessenger.AddMessageToInbox(new NotificationPanelMessage(SpawnErrorLocKey));
        if (PlayerActor.instance == null)
        {
            StartSpawnFlow();
        }
    }

    /// <summary>
    /// Reacts only when the changed zone is the selected spawn point and is no longer owned by the
    /// player's team. It then clears the selection, sends a stolen-beacon message and hides the
    /// confirm and spawn panels.
    /// </summary>
    public void MailReceived(ZoneStateChanged message)
    {
        var zone = message.ZoneController;
        if (zone == null || !Equals(zone.Id, SelectedPointData.PointIndex) || zone.GetTeamOwnerId() == Match.instance.team.index)
        {
            return;
        }

        SelectedPointData = PointNoSelect;
        _selectedSlot = NO_POINT_SELECT_INDEX;

        MailMessenger.AddMessageToInbox(new BeaconWasStolenWhileSpawnPanelActive());
        _battleChangeMechConfirmPresenter.Hide();
        _spawnPanelPresenter.HidePanel();
    }

    /// <summary>
    /// Capture The Beacon always uses the map, Elimination uses it only once fewer mechs are
    /// available than the match's mech count, and other modes go straight to the spawn panel.
    /// _gameMode is set in MatchGarageLoadedMessage and keeps its default value until then.
    /// </summary>
    public bool ShouldShowMap()
    {
        if (_gameMode == GameMode.CaptureTheBeacon)
        {
            return true;
        }

        if (_gameMode == GameMode.Elimination)
        {
            //if during warmup some mech been selected, user would be spawned immediately
            return Match.instance.availableMechsCount < Match.instance.mechCount;
        }

        return false;
    }

    /// <summary>
    /// Runs on every player actor change, but only outside preparation and only when a coroutine
    /// runner exists. A new actor closes all battle views and cancels any pending delayed panel.
    /// Losing the actor while the match isn't past InProgress schedules, after 1.5 s, the spawn
    /// flow if spawning is possible, or the spectator path otherwise. Nothing is scheduled while
    /// either presenter is missing or its panel is already on screen.
    /// </summary>
    private void OnActorChanged(IActor actor)
    {
        var match = Match.instance;

        if (null == match || MatchState.InPreparation == match.matchState)
        {
            return;
        }

        if (null == ApplicationContext.CoroutineRunner)
        {
            return;
        }

        if (null != actor)
        {
            MatchContext.BattleViewsNavigator.HideAll();
            StopShowDelayedPanelCoroutine();
            return;
        }

        if (match.matchState > MatchState.InProgress)
        {
            return;
        }

        if (_mapPanelPresenter == null || _mapPanelPresenter.IsMapPanelOnScreen() ||
            _spawnPanelPresenter == null || _spawnPanelPresenter.IsSpawnPanelOnScreen())
        {
            return;
        }

        if (!SpawnPanelUtilities.CanSpawn())
        {
            _showCoroutine = ApplicationContext.CoroutineRunner.ExecuteAfterSeconds(SpectatorWithConfirmation, UiAfterDestructionDelay);
        }
        else
        {
            _showCoroutine = ApplicationContext.CoroutineRunner.ExecuteAfterSeconds(ShowSpawnIfPossible, UiAfterDestructionDelay);
        }
    }

    /// <summary>
    /// Checks again when it runs, since during the delay the player may have respawned or the match
    /// may have left InProgress. It also skips when autospawn is pending.
    /// </summary>
    public void ShowSpawnIfPossible()
    {
        if (PlayerActor.instance != null ||
            Match.instance.matchState != MatchState.InProgress)
        {
            return;
        }

        if (SpawnPanelUtilities.CanSpawn() && !SpawnPanelUtilities.NeedLaunchAutospawn)
        {
            StartSpawnFlow();
        }
    }

    /// <summary>
    /// Closes the spawn-related views, then shows BattleExitNoobConfirmView when
    /// Player.NeedToShowNoobWindowForLeaveFromBattle is set, and SpectatorView otherwise.
    /// </summary>
    private void SpectatorWithConfirmation()
    {
        _spawnPanelPresenter.HidePanel();
        _mapPanelPresenter.HidePanel();
        _battleChangeMechConfirmPresenter.Hide();

        if (Player.NeedToShowNoobWindowForLeaveFromBattle)
        {
            MatchContext.BattleViewsNavigator.Show<BattleExitNoobConfirmView>();
        }
        else
        {
            MatchContext.BattleViewsNavigator.Show<SpectatorView>();
        }
    }

    /// <summary>
    /// Does nothing until an available mech is loaded and initial selection is possible. It records
    /// the game mode used by ShouldShowMap, then either autospawns or applies the active preset and
    /// starts the spawn flow.
    /// </summary>
    public void MatchGarageLoadedMessage(MatchGarageLoadedMessage message)
    {
        if (!Match.instance.IsAvailableMechLoaded || !Match.instance.HasMechsForInitialSelection)
        {
            return;
        }

        _gameMode = Match.instance.GameMode;

        if (SpawnPanelUtilities.NeedLaunchAutospawn)
        {
            SpawnPanelUtilities.Autospawn();
        }
        else
        {
            // The panel's slots offer the active preset's mechs.
            Match.instance.SelectMechsPreset(MatchContext.MatchPresetsService.ActivePreset);
            StartSpawnFlow();
        }
    }

    /// <summary>
    /// Cancels any pending delayed show, then opens the map or spawn panel unless one of them is
    /// already on screen. Both of those presenters must be registered first.
    /// </summary>
    public void StartSpawnFlow()
    {
        StopShowDelayedPanelCoroutine();

        if (_mapPanelPresenter.IsMapPanelOnScreen() || _spawnPanelPresenter.IsSpawnPanelOnScreen())
        {
            return;
        }

        if (ShouldShowMap())
        {
            MatchContext.BattleViewsNavigator.Show<MapPanelView>();
        }
        else
        {
            MatchContext.BattleViewsNavigator.Show<SpawnPanel>();
        }
    }

    private void StopShowDelayedPanelCoroutine()
    {
        if (_showCoroutine != null)
        {
            ApplicationContext.CoroutineRunner.Stop(_showCoroutine);
            _showCoroutine = null;
        }
    }

    /// <summary>
    /// In these three register methods, registering over an existing presenter only logs an error
    /// and still replaces it; passing null clears the registration.
    /// </summary>
    public void RegisterMapPanelPresenter(MapPanelPresenter presenter)
    {
        if (presenter != null && _mapPanelPresenter != null)
        {
            Debug.LogError("[SpawnService] RegisterMapPanelView smth goes wrong, try reg new view while old is not null");
        }

        _mapPanelPresenter = presenter;
    }

    public void RegisterSpawnPanelPresenter(SpawnController presenter)
    {
        if (presenter != null && _spawnPanelPresenter != null)
        {
            Debug.LogError("[SpawnService] RegisterSpawnPanelView smth goes wrong, try reg new view while old is not null");
        }

        _spawnPanelPresenter = presenter;
    }

    public void RegisterBattleChangeMechConfirmPresenter(BattleChangeMechConfirmPresenter presenter)
    {
        if (presenter != null && _battleChangeMechConfirmPresenter != null)
        {
            Debug.LogError("[SpawnService] RegisterSpawnPanelView smth goes wrong, try reg new view while old is not null");
        }

        _battleChangeMechConfirmPresenter = presenter;
    }
}
