/*
 * Pairs the battle map panel view with a presenter that the view creates in its Awake. Init
 * subscribes to the view's events, registers with the battle views navigator and spawn service,
 * and hides the panel. While the panel is shown, the presenter follows player actor changes so the
 * close button appears only when a player actor exists. Point selections and spawn-cancel clicks
 * go to the SpawnService. MapPoint carries the selected index and label.
 */
using Game.Core;
using GameUI;
using Game.Actor;
using Game.Team;
using Game.Damage;
using System;
using UnityEngine;


public class MapPanelPresenter : IBattlePresenter
{
    private MapPanelView _mapPanel;

    public MapPanelPresenter(MapPanelView mapPanel)
    {
        _mapPanel = mapPanel;
    }

    public void Init()
    {
        _mapPanel.OnShowed += Showed;
        _mapPanel.OnHided += Hided;
        _mapPanel.PointSelectedEvent += OnPointSelect;
        _mapPanel.CancelSpawnPrepareEvent += CancelSpawnPrepare;
        
        MatchContext.BattleViewsNavigator.Register(_mapPanel);
        MatchContext.SpawnService.RegisterMapPanelPresenter(this);
        
        // The panel is registered first and then hidden, so it starts off screen.
        _mapPanel.Hide();
    }

    public void Terminate()
    {
        _mapPanel.OnShowed -= Showed;
        _mapPanel.OnHided -= Hided;
        _mapPanel.PointSelectedEvent -= OnPointSelect;
        _mapPanel.CancelSpawnPrepareEvent -= CancelSpawnPrepare;
        
        // This also unsubscribes here in case the panel is torn down while shown and Hided never
        // runs.
        Game.Actor.PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;
        
        if (MatchContext.SpawnService != null)
        {
            // Passing null clears the spawn service's reference to this presenter.
            MatchContext.SpawnService.RegisterMapPanelPresenter(null);
        }
    }

    private void Showed(object sender, EventArgs e)
    {
        _mapPanel.DidEnterForeground();
        // The subscription exists only while the panel is shown; Hided removes it, and the direct
        // call sets the button state immediately.
        PlayerActor.InstanceChangedEvent += OnPlayerActorChanged;
        OnPlayerActorChanged(PlayerActor.instance);
    }

    private void Hided(object sender, EventArgs e)
    {
        PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;
    }

    private void OnPlayerActorChanged(IActor actor)
    {
        // With no player actor, the close button is hidden, in line with HandleBackClick refusing
        // to hide the map.
        _mapPanel.SetCloseButtonState(actor != null);
    }

    private void OnPointSelect(MapPoint pointData)
    {
        MatchContext.SpawnService.PointSelected(pointData);        
    }

    private void CancelSpawnPrepare()
    {
        MatchContext.SpawnService.CancelSpawnPrepare();
    }
    
    public bool IsMapPanelOnScreen()
    {
        // Counts as on screen when the panel's GameObject is active.
        return _mapPanel != null && _mapPanel.gameObject.GetActive();
    }
    
    public void HidePanel()
    {
        if (IsMapPanelOnScreen())
        {
            _mapPanel.Hide();
        }
    }
}

public class MapPanelView : GameUI.BattleView
{
    public event Action<MapPoint> PointSelectedEvent;
    
    public event Action CancelSpawnPrepareEvent;
    
    [SerializeField]
    private GameObject _closeGameObject;
    
    private IBattlePresenter _presenter;
    
    private void Awake()
    {
        _presenter = new MapPanelPresenter(this);
        _presenter.Init();
    }

	private void OnDestroy()
    {
        // The presenter is unsubscribed before Hide, so that Hide no longer reaches it.
        _presenter.Terminate();
        
        Hide();
    }
    
    public override void HandleBackClick()
    {
        // Hides map panel, if player didn't die
        
        if (PlayerActor.instance != null)
        {
            Hide();
        }
    }

    public void PointSelect(MapPoint pointIndex)
    {
        if (PointSelectedEvent != null)
        {
            PointSelectedEvent(pointIndex);
        }
    }
    
    public void SetCloseButtonState(bool state)
    {
        if (_closeGameObject != null)
        {
            _closeGameObject.SetActive(state);
        }
    }
    
    public void OnCancelClick()
    {
        if (CancelSpawnPrepareEvent != null)
        {
            CancelSpawnPrepareEvent();
        }
    }
}

/// <summary>
/// PointIndex holds a spawn set index or a capture point index; PointDescription holds a letter
/// label, or null from MapBeacons.
/// </summary>
public class MapPoint
{
    public int PointIndex;
    public string PointDescription;
}
