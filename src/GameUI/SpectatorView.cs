/*
 * Spectator screen view that creates and initializes its own SpectatorPresenter in Awake. Its
 * button callbacks raise the left, right and leave events that the presenter handles. The back
 * action opens the battle exit confirmation.
 */
using System;
using UnityEngine;

namespace GameUI
{
    using Game.Core;

    public class SpectatorView : BattleView, ISpectatorView
    {
        IBattlePresenter _presenter;

        public event EventHandler OnLeftClickEvent;
        public event EventHandler OnRightClickEvent;
        public event EventHandler OnLeaveClickEvent;

        void Awake()
        {
            _presenter = new SpectatorPresenter(this);
            _presenter.Init();
        }

        /// <summary>
        /// Each button event is raised only when something has subscribed; otherwise the click does
        /// nothing.
        /// </summary>
        public void OnLeftButtonClick()
        {
            if (OnLeftClickEvent != null)
                OnLeftClickEvent(this, EventArgs.Empty);
        }

        public void OnRightButtonClick()
        {
            if (OnRightClickEvent != null)
                OnRightClickEvent(this, EventArgs.Empty);
        }

        public void OnLeaveButtonClick()
        {
            if (OnLeaveClickEvent != null)
                OnLeaveClickEvent(this, EventArgs.Empty);
        }

        public override void HandleBackClick()
        {
            MatchContext.BattleViewsNavigator.Show<BattleExitConfirmView>();
        }
    }
}
