/*
 * Battle view with no info text that creates and initializes BattleLeaveConfirmPresenter in Awake
 * and raises its button clicks as OnCancelClickEvent and OnOkClickEvent. Back acts as cancel.
 */
using System;
using UnityEngine;

namespace GameUI
{
    public class BattleLeaveConfirmView : BattleView, IBattleConfirmationView
    {
        private IBattlePresenter _presenter;

        public event EventHandler OnCancelClickEvent;

        public event EventHandler OnOkClickEvent;

        public void OnCancelButtonClick()
        {
            if (OnCancelClickEvent != null)
            {
                OnCancelClickEvent(this, EventArgs.Empty);
            }
        }

        public void OnOkButtonClick()
        {
            if (OnOkClickEvent != null)
            {
                OnOkClickEvent(this, EventArgs.Empty);
            }
        }

        public override void HandleBackClick()
        {
            OnCancelButtonClick();
        }

        private void Awake()
        {
            _presenter = new BattleLeaveConfirmPresenter(this);
            _presenter.Init();
        }

        /// <summary>
        /// Has nothing to update, since this view holds no leave-info text.
        /// </summary>
        public void ChangeBattleLeaveInfo()
        {
        }
    }
}
