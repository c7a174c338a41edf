/*
 * Service base that delays LaunchService until server player data exists. Begin launches at once
 * if the data is present, and otherwise waits for the first player-params change. End calls
 * FinishService only when LaunchService ran; otherwise it just drops the pending subscription.
 */
using BattleMechs.Client.Api.V1.Players;
using UnityEngine;

namespace Game.Core {
    public abstract class PlayerDependentService : Service {
        bool _playerLoaded;
        protected PlayerDependentService() { }

        protected abstract void LaunchService();
        protected abstract void FinishService();

        public override void Begin() {
            _playerLoaded = Player.serverPlayerData != null;

            if (!_playerLoaded) {
                Player.playerParamsChangedEvent += OnPlayerParamsChanged;
            } else {
                LaunchService();
            }
        }

        public override void End() {
            if (!_playerLoaded) {
                Player.playerParamsChangedEvent -= OnPlayerParamsChanged;
            } else {
                FinishService();
            }
        }

        /// <summary>
        /// Unsubscribes before launching, so the service starts only once even if the params change
        /// again.
        /// </summary>
        void OnPlayerParamsChanged() {
            _playerLoaded = true;
            Player.playerParamsChangedEvent -= OnPlayerParamsChanged;
            LaunchService();
        }
    }
}
