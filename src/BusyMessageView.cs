/*
 * Battle view that creates and initializes its own BusyMessagePresenter on Awake and raises
 * OnOkClickedEvent from the OK button.
 */
using System;
using UnityEngine;

public class BusyMessageView : GameUI.BattleView
{
    public event EventHandler OnOkClickedEvent;
    
    GameUI.IBattlePresenter _presenter;

    void Awake()
    {
        _presenter = new BusyMessagePresenter(this);
        _presenter.Init();
    }

    public void OnOkButtonClick()
    {
        if (OnOkClickedEvent != null) OnOkClickedEvent(this, EventArgs.Empty);
    }
}
