/*
 * Confirmation view for changing mech in battle: Awake creates and initializes its
 * BattleChangeMechConfirmPresenter, and the cancel and OK buttons raise the events that presenter
 * handles.
 */
using System;
using UnityEngine;

namespace GameUI
{
    public class BattleChangeMechConfirmView : BattleView, IBattleConfirmationView
    {
        private IBattlePresenter _presenter;
        
        public event EventHandler OnCancelClickEvent;
        public event EventHandler OnOkClickEvent;

        private void Awake()
        {
            _presenter = new BattleChangeMechConfirmPresenter(this);
            _presenter.Init();
        }

        public void OnCancelButtonClick()
        {
            if (OnCancelClickEvent != null) OnCancelClickEvent(this, EventArgs.Empty);
        }

        public void OnOkButtonClick()
        {
            if (OnOkClickEvent != null) OnOkClickEvent(this, EventArgs.Empty);
        }

        public void ChangeBattleLeaveInfo()
        {
        }
    }
}
