/*
 * Presenter for the in-battle menu. It pushes the display sensitivity settings into the view,
 * handles the view's button and slider events, and answers the view's polling about whether a mech
 * change (spawn) is allowed and how long until it is. Init must run once before use. It wires the
 * handlers, registers the view with the battle view navigator and leaves the view hidden. Changing
 * mech hides the menu and starts the spawn flow. Leaving picks one of two confirmation views from
 * match state.
 */
using System;
using Game.Actor;
using Game.Core;
using Game.Match;
using GameUI;
using UnityEngine;

namespace GameUI
{
    public class BattleMenuPresenter : IBattleMenuPresenter
    {
        private readonly IBattleMenuView _view;

        public BattleMenuPresenter(IBattleMenuView view)
        {
            _view = view;
        }

        bool IBattleMenuPresenter.IsSpawnAvailable
        {
            get
            {
                // All five checks must pass. A spawn timer still above zero keeps the button off
                // even when the other conditions allow a spawn.
                return SpawnPanelUtilities.CanSpawn()
                       && !SpawnPanelUtilities.NeedLaunchAutospawn
                       && Match.IsConnected()
                       && Match.instance.matchState != MatchState.None
                       && Match.instance.TimeToNextSpawn <= 0f
                    ;
            }
        }

        float IBattleMenuPresenter.TimeToSpawnAvailable
        {
            get { return Match.instance.TimeToNextSpawn; }
        }

        #region IBattlePresenter

        public void Init()
        {
            // Min and max are set before the value, so the slider's range is already in place when
            // the stored value is applied.
            _view.MinSensivity = ApplicationContext.GameSettingsManager.DisplaySensitivitySettings.MinValue;
            _view.MaxSensivity = ApplicationContext.GameSettingsManager.DisplaySensitivitySettings.MaxValue;
            _view.Sensivity = ApplicationContext.GameSettingsManager.DisplaySensitivitySettings.Value;
            // Handlers are attached after the initial values are written, so setting them above
            // does not write the settings back.
            _view.OnChangeMechClickEvent += ChangeMechClicked;
            _view.OnLeaveClickEvent += LeaveClicked;
            _view.OnCloseClickEvent += CloseClicked;
            _view.OnSensivityValueChangeEvent += SensivityValueChanged;
            _view.OnShowed += Showed;

            MatchContext.BattleViewsNavigator.Register(_view);

            _view.Hide();
        }

        public void Terminate()
        {
        }

        #endregion

        private void ChangeMechClicked(object sender, EventArgs e)
        {
            _view.Hide();
            MatchContext.SpawnService.StartSpawnFlow();
        }

        private void LeaveClicked(object sender, EventArgs e)
        {
            // && binds tighter than ||, so a duel always gets the exit confirmation. Otherwise the
            // exit confirmation needs no live player actor, a match in progress and no unspawned
            // slots. Example: match in progress, actor dead, one slot unspawned, not a duel →
            // leave confirmation.
            if (PlayerActor.instance == null
                && Match.instance.matchState == MatchState.InProgress
                && SpawnPanelUtilities.HasUnspawnedSlots() == false
                || (Match.instance.MmType == MatchMakingType.Duel)
            )
            {
                MatchContext.BattleViewsNavigator.Show<BattleExitConfirmView>();
            }
            else
            {
                MatchContext.BattleViewsNavigator.Show<BattleLeaveConfirmView>();
            }
        }

        private void CloseClicked(object sender, EventArgs e)
        {
            _view.Hide();
        }

        private void SensivityValueChanged(object sender, EventArgs e)
        {
            // The event carries no value, so the new value is read back from the view and written
            // straight to the settings on every slider event.
            ApplicationContext.GameSettingsManager.DisplaySensitivitySettings.Value = _view.Sensivity;
        }

        private void Showed(object sender, EventArgs e)
        {
            // Refreshed on each show, since spawn availability and match type may have changed
            // while the menu was hidden.
            _view.UpdateChangeMechButton();
            _view.ChangeBattleLeaveTip();
            _view.DidEnterForeground();
        }
    }
}
