/*
 * Presenter for the change-mech confirmation. Init wires the view's cancel, OK and shown events,
 * registers the view with the battle navigator and this presenter with SpawnService, then hides
 * the view. Cancel hides the view, OK asks SpawnService to spawn the selected mech, and showing
 * brings the view to the foreground.
 */
using System;
using BattleMechs.Client.Message.Buff;
using Game.Core;
using Game.Match;
using Game.Match.Services.Models;
using UnityEngine;

namespace GameUI
{
    public class BattleChangeMechConfirmPresenter : IBattlePresenter
    {
        private readonly IBattleConfirmationView _view;

        public BattleChangeMechConfirmPresenter(IBattleConfirmationView view)
        {
            _view = view;
        }
        
        public void Init()
        {
            _view.OnCancelClickEvent += CancelClicked;
            _view.OnOkClickEvent += OkClicked;
            _view.OnShowed += Showed;
            MatchContext.BattleViewsNavigator.Register(_view);
            MatchContext.SpawnService.RegisterBattleChangeMechConfirmPresenter(this);
            
            _view.Hide();
        }

        public void Terminate()
        {
            // Clears the registration with SpawnService; skipped when MatchContext holds no
            // SpawnService.
            if (MatchContext.SpawnService != null)
            {
                MatchContext.SpawnService.RegisterBattleChangeMechConfirmPresenter(null);
            }
        }

        public void Hide()
        {
            _view.Hide();
        }

        private void CancelClicked(object sender, EventArgs e)
        {
            _view.Hide();
        }

        private void OkClicked(object sender, EventArgs e)
        {
            // OK does not hide the view here; Hide is public for whoever holds the presenter.
            MatchContext.SpawnService.SpawnSelectedMechConfirmed();
        }

        private void Showed(object sender, EventArgs e)
        {
            _view.DidEnterForeground();
        }
    }
}
