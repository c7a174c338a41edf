/*
 * Wraps EnableDisableComponent so toggling happens only when the owning actor's team relates to
 * the local player's team as the chosen mode requires. Init captures the actor's team once and
 * tracks the player's team through the static player-change event, reading the current player
 * immediately. OnDestroy removes that static subscription.
 */
using Game.Actor;
using Game.Team;
using UnityEngine;

namespace Game.Abilities.Components
{
    public class EnableDisableComponentWithTeamCondition : EnableDisableComponent
    {
        private enum Mode
        {
            PlayerInMyTeam,
            PlayerInEnemyTeam,
            Always
        }

        [SerializeField] private Mode _mode;

        /// <summary>
        /// Both stay null when the actor or the player is not an ITeamMember, and two nulls compare
        /// equal in the team checks.
        /// </summary>
        private Team.Team _myTeam;
        private Team.Team _playerTeam;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);

            PlayerActor.InstanceChangedEvent += OnPlayerChanged;
            // Reads the current player right away, so the player's team is known before any change
            // event fires.
            OnPlayerChanged(PlayerActor.instance);

            var myActorTeamMember = ability.actor as ITeamMember;
            if (myActorTeamMember != null)
            {
                _myTeam = myActorTeamMember.Team;
            }
        }

        public override void Activate()
        {
            if (ShouldWork())
            {
                base.Activate();
            }
        }

        public override void Deactivate()
        {
            if (ShouldWork())
            {
                base.Deactivate();
            }
        }

        void OnDestroy()
        {
            PlayerActor.InstanceChangedEvent -= OnPlayerChanged;
        }

        void OnPlayerChanged(IActor player)
        {
            var playerTeamMember = player as ITeamMember;
            // A new player that is not a team member leaves the previously recorded team in place.
            if (playerTeamMember != null)
            {
                _playerTeam = playerTeamMember.Team;
            }
        }

        /// <summary>
        /// Activate and Deactivate both apply this check, so with a mode other than Always either
        /// call can be skipped on its own.
        /// </summary>
        bool ShouldWork()
        {
            switch (_mode)
            {
                case Mode.PlayerInMyTeam:
                    return _myTeam == _playerTeam;
                case Mode.PlayerInEnemyTeam:
                    return _myTeam != _playerTeam;
                case Mode.Always:
                default:
                    return true;
            }
        }
    }
}
