/*
 * Presenter for the active buffs view: it wires cancel and shown events, registers the view with
 * the navigator and hides it. Each show fills the list with the local player's buffs, then
 * foregrounds the view.
 */
using System;
using Game.Core;
using Photon;

namespace GameUI
{
    public class ActiveBuffsPresenter : IBattlePresenter
    {
        private readonly IActiveBuffsView _view;

        public ActiveBuffsPresenter(IActiveBuffsView view)
        {
            _view = view;
        }
        
        public void Init()
        {
            _view.OnCancelClickEvent += CancelClicked;
            _view.OnShowed += Showed;
            MatchContext.BattleViewsNavigator.Register(_view);
            
            _view.Hide();
        }

        public void Terminate()
        {
        }

        private void CancelClicked(object sender, EventArgs e)
        {
            _view.Hide();
        }

        private void Showed(object sender, EventArgs e)
        {
            if (PhotonNetwork.player != null)
            {
                var model = MatchContext.PlayerGameInfoService.GetModel(PhotonNetwork.player.ID);
                // With no model for the Photon player, null is passed and FillList keeps the rows
                // already shown.
                _view.FillList(model != null ? model.BuffsCollectionModel.Buffs : null);
            }
            _view.DidEnterForeground();
        }
    }
}
