/*
 * Match service that tracks two flag sets, the player's actor state and the spawn panel state.
 * After each change it posts them as a MatchCurrencyStateChangedMailMessage, which the
 * state-dependent HUD providers read. Begin resets the flags to match-not-started and
 * panel-hidden, then subscribes at once or waits for resurrection's enabled signal. Panel flags
 * follow spawn panel views appearing and disappearing. Actor flags follow the player actor and the
 * match start. End unsubscribes.
 */
using Game.Actor;
using Game.Core;
using Game.Match;
using Game.Mail;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace UI.Battle.Resurrection
{
    public class MatchCurrencyStateManager : Service
    {
        private MatchActorState _actorState;
        private MatchSpawnPanelState _panelState;

        private void SetMatchUiState()
        {
            MailMessenger.AddMessageToInbox(new MatchCurrencyStateChangedMailMessage(_panelState, _actorState));
        }

        public override void Begin()
        {
            _actorState = MatchActorState.MatchNotStarted;
            // Start values for a new match, with the panel counted as hidden.
            _panelState = MatchSpawnPanelState.SpawnPanelHidden;

            if (!MatchContext.ResurrectionService.IsEnabled)
            {
                MatchContext.ResurrectionService.OnResurrectionServiceEnabled.MapListener(Init);
                return;
            }

            Init();
        }

        public override void End()
        {
            Unsubscribe();
        }

        private void Init()
        {
            Subscribe();
            CalculateState(PlayerActor.instance);
        }

        private void Subscribe()
        {
            // The navigator reports every battle view, and the handlers keep only spawn panels.
            MatchContext.BattleViewsNavigator.OnViewAppeared += OnSpawnPanelShowed;
            MatchContext.BattleViewsNavigator.OnViewDisappeared += OnSpawnPanelHided;
            PlayerActor.InstanceChangedEvent += OnActorChanged;
            Game.Match.Match.instance.MatchStartedEvent += OnMatchStarted;
        }

        private void Unsubscribe()
        {
            if (MatchContext.BattleViewsNavigator != null)
            {
                MatchContext.BattleViewsNavigator.OnViewAppeared -= OnSpawnPanelShowed;
                MatchContext.BattleViewsNavigator.OnViewDisappeared -= OnSpawnPanelHided;
            }
            if (Game.Match.Match.instance != null)
            {
                Game.Match.Match.instance.MatchStartedEvent -= OnMatchStarted;
            }
            
            PlayerActor.InstanceChangedEvent -= OnActorChanged;
        }

        private void OnSpawnPanelShowed(GameUI.IBattleView view)
        {
            if (!(view is GameUI.ISpawnPanel)) return;
            // Showing sets SpawnPanelShowed and clears SpawnPanelHidden, and hiding does the
            // reverse. Both clear AllMechsAreDead.
            _panelState = (_panelState | MatchSpawnPanelState.SpawnPanelShowed) & ~MatchSpawnPanelState.SpawnPanelHidden & ~MatchSpawnPanelState.AllMechsAreDead;
            SetMatchUiState();
        }

        private void OnSpawnPanelHided(GameUI.IBattleView view)
        {
            if (!(view is GameUI.ISpawnPanel)) return;
            _panelState = (_panelState | MatchSpawnPanelState.SpawnPanelHidden) & ~MatchSpawnPanelState.SpawnPanelShowed & ~MatchSpawnPanelState.AllMechsAreDead;
            SetMatchUiState();
        }

        private void OnMatchStarted()
        {
            CalculateState(PlayerActor.instance);
        }

        private void OnActorChanged(IActor actor)
        {
            CalculateState(actor);
            // When the actor is gone, a second message follows once it is known whether any mech
            // can still spawn.
            if (actor == null) CheckAliveMechs();
        }

        private void CheckAliveMechs()
        {
            MatchSpawnPanelState panelState = _panelState;
            // All mechs count as dead only when no spawn is possible and at least one mech is
            // broken. Otherwise the panel flags stay as they were, but are still posted.
            if (!SpawnPanelUtilities.CanSpawn() && SpawnPanelUtilities.HasBrokenMechs())
            {
                 panelState = panelState | MatchSpawnPanelState.AllMechsAreDead;
                 panelState = panelState & ~MatchSpawnPanelState.SpawnPanelShowed;
                 panelState = panelState & ~MatchSpawnPanelState.SpawnPanelHidden;
            }
            _panelState = panelState;
            SetMatchUiState();
        }

        private void CalculateState(IActor actor)
        {
            var actorState = _actorState;

            // Example: the actor dies mid-match → ActorIsDead is set, and ActorIsAlive and
            // MatchNotStarted are cleared.
            if (actor != null)
            {
                actorState |= MatchActorState.ActorIsAlive;
                actorState &= ~MatchActorState.ActorIsDead;
               
            }
            else
            {
                actorState |= MatchActorState.ActorIsDead;
                actorState &= ~MatchActorState.ActorIsAlive;
            }

            if (Game.Match.Match.instance.matchState == MatchState.None)
            {
                actorState |= MatchActorState.MatchNotStarted;
            }
            else
            {
                actorState &= ~MatchActorState.MatchNotStarted;
            }

            _actorState = actorState;
            SetMatchUiState();
        }
    }
}
