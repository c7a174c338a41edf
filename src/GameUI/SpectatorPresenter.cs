/*
 * Presenter for the spectator screen. Init connects the view's left, right and leave clicks to
 * SpectatorController's PrevSpectator and NextSpectator and to leaving the match for "Menu". It
 * also registers the view with the battle views navigator and starts it hidden.
 */
using System;

namespace GameUI
{
    using Game.Match;
    using Game.Core;

    public class SpectatorPresenter : IBattlePresenter
    {
        readonly ISpectatorView _view;

        public SpectatorPresenter(ISpectatorView view)
        {
            _view = view;
        }

        public void Init()
        {
            _view.OnLeftClickEvent += LeftClicked;
            _view.OnRightClickEvent += RightClicked;
            _view.OnLeaveClickEvent += LeaveClicked;
            _view.OnShowed += Showed;

            MatchContext.BattleViewsNavigator.Register(_view);
            _view.Hide();
        }

        public void Terminate()
        {
        }

        /// <summary>
        /// Each click handler does nothing when the SpectatorController or Match instance it needs
        /// doesn't exist.
        /// </summary>
        void LeftClicked(object sender, EventArgs e)
        {
            if (SpectatorController.instance != null)
            {
                SpectatorController.instance.PrevSpectator();
            }
        }

        void RightClicked(object sender, EventArgs e)
        {
            if (SpectatorController.instance != null)
            {
                SpectatorController.instance.NextSpectator();
            }
        }

        void LeaveClicked(object sender, EventArgs e)
        {
            if (Match.instance != null)
            {
                Match.instance.LeaveMatch("Menu", -1, LeaveMatchReason.leave_gameplayui);
            }
        }

        /// <summary>
        /// Passes the view's shown event back to the view as DidEnterForeground.
        /// </summary>
        void Showed(object sender, EventArgs e)
        {
            _view.DidEnterForeground();
        }
    }
}
