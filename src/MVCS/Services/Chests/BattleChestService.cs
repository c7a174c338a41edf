/*
 * Holds the cached battle chest status and the honor data built from it. It switches between the
 * post-combat scenario, which replays honor won in the last match, and the garage scenario, which
 * shows the current bar. After a match, GetStatusAdaptedForPostcombat takes the status from stored
 * match info. RequestStatusAdaptedForGarage later wraps that status's honor, checks it against
 * player data and goes to the server when they disagree. A CLOSED_FOR_PLAYER error from the server
 * switches battle chests off for the player.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Chest;
using Game.Core;
using Game.Logger;
using MVCS.Services.Chests.BattleChestHelpers;
using MVCS.Services.Player;
using MVCS.View.Chest.Battle;
using RSG;
using RestClient;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.Services.Chests {
    public class BattleChestService : IBattleChestService, IInitializable, IDisposable {
        [Inject] private IPlayerService _playerService;
        [Inject] private IChestResource _chestResource;

        private BattleChestStatusMessage _chestStatus;
        private IBattleChestScenario _scenario;

        public BattleChestHonorWrapper Honor { get; private set; }

        private bool HaveMatchResult {
            get {
                var info = ApplicationContext.MatchStorage.LastMatchInfo;
                var exist = info != null && info.battleResult != null && info.battleResult.BattleChestStatusMessage != null;
                return exist;
            }
        }

        public void Initialize() {
            // The scenario follows whether a chest status arrived with the last match. The event
            // subscription lets a result that arrives later rebuild Honor.
            _scenario = HaveMatchResult ? new BattleChestPostcombatScenario() : (IBattleChestScenario) new BattleChestGarageScenario();
            var info = ApplicationContext.MatchStorage.LastMatchInfo;
            if (info != null) info.battleResultRecievedEvent += OnBattleResultReceived;
        }

        public void Dispose() {
            var info = ApplicationContext.MatchStorage.LastMatchInfo;
            if (info != null) info.battleResultRecievedEvent -= OnBattleResultReceived;
        }

        /// <summary>
        /// Reads and writes through to the player's custom params. Without a player service it
        /// reads false and drops writes.
        /// </summary>
        public bool BattleChestsEnabled {
            get { return _playerService != null && _playerService.CustomParams.BattleChestsEnabled; }
            private set {
                if (_playerService != null) _playerService.CustomParams.BattleChestsEnabled = value;
            }
        }

        private void OnBattleResultReceived(BattleResultInfo battleResult) {
            if (battleResult.BattleChestStatusMessage != null) {
                Honor = _scenario.ConvertChestHonorToAdditions(battleResult.BattleChestStatusMessage);
            }
        }

        public BattleChestStatusMessage GetStatusAdaptedForPostcombat() {
            var matchInfo = ApplicationContext.MatchStorage.LastMatchInfo;
            if (HaveMatchResult) {
                // Rebuilds only when the match result holds a different status object, so repeat
                // calls reuse Honor. Without a match result, the cached status, possibly null, is
                // returned unchanged.
                if (_chestStatus == null || !ReferenceEquals(_chestStatus, matchInfo.battleResult.BattleChestStatusMessage)) {
                    _chestStatus = matchInfo.battleResult.BattleChestStatusMessage;
                    _scenario = new BattleChestPostcombatScenario();
                    Honor = _scenario.ConvertChestHonorToAdditions(_chestStatus);
                }
            }
            return _chestStatus;
        }

        public IPromise<BattleChestStatusMessage> RequestStatusAdaptedForGarage() {
            if (_chestStatus == null) return RequestStatusFromServer();
            var postCombatStatus = _scenario is BattleChestPostcombatScenario;
            // A post-combat total is wrapped by the cap: 130 with a cap of 100 becomes 30.
            int actualHonor = postCombatStatus && _scenario.MaxHonor > 0 ? _chestStatus.CurrentHonor % _scenario.MaxHonor : _chestStatus.CurrentHonor;
            //refresh status according to CurrentHonor that we know from any message containing FullPlayerData
            if (_playerService != null && _playerService.FullPlayerData.BattleChestInfoLite != null &&
                _playerService.FullPlayerData.BattleChestInfoLite.CurrentHonor != actualHonor) {
                _chestStatus = null;
                return RequestStatusFromServer();
            }

            // Honor is built before CurrentHonor is overwritten, and the garage scenario wraps the
            // value itself. The overwrite changes the cached object, which may be the same
            // instance stored with the match result.
            _scenario = new BattleChestGarageScenario();
            Honor = _scenario.ConvertChestHonorToAdditions(_chestStatus);
            _chestStatus.CurrentHonor = actualHonor;
            return new Promise<BattleChestStatusMessage>((resolve, reject) => {
                // Honor rewards from the match are replaced by a fresh server list. If that
                // request fails, the cache is cleared so the next call goes to the server.
                if (postCombatStatus) {
                    _chestResource.GetHonorRewards().Then(success => {
                            _chestStatus.HonorRewards = success.HonorRewards;
                            resolve.Invoke(_chestStatus);
                        }).Catch(x => {
                            _chestStatus = null;
                            reject(x);
                        });
                } else {
                    resolve.Invoke(_chestStatus);
                }
            });
        }

        public IPromise<string> UpgradeRewardByAd(string chestDivision, VideoAdInGame placement) {
            // A failure here only passes through HandleError.
            return _chestResource.UpgradeRewardByAd(chestDivision, placement).Catch(HandleError);
        }

        public IPromise<BattleChestInfoMessage> GetRewardForChestType(string league) {
            if (_chestStatus == null) {
                return new Promise<BattleChestInfoMessage>((resolve, reject) => {
                    // If the server request fails, this promise is rejected.
                    RequestStatusFromServer().Then(chestStatus => {
                        if (chestStatus == null) {
                            reject(new Exception("Battle chest status is unavailable"));
                            return;
                        }
                        // Find returns null when no chest has that league, and the promise then
                        // resolves with null.
                        var rewardInfo = chestStatus.BattleChestInfoMessages.Find(r => r.LeagueType == league);
                        resolve.Invoke(rewardInfo);
                    }).Catch(ex => reject(ex));
                });
            }
            return new Promise<BattleChestInfoMessage>((resolve, reject) => {
                var rewardInfo = _chestStatus.BattleChestInfoMessages.Find(r => r.LeagueType == league);
                resolve.Invoke(rewardInfo);
            });
        }

        /// <summary>
        /// Errors from the request, or from building Honor, pass through HandleError.
        /// CLOSED_FOR_PLAYER is swallowed after battle chests are disabled; any other error is
        /// rethrown so callers see a rejection.
        /// </summary>
        private IPromise<BattleChestStatusMessage> RequestStatusFromServer() {
            return _chestResource.GetBattleChestStatus().Then(status => {
                _chestStatus = status;
                _scenario = new BattleChestGarageScenario();
                Honor = _scenario.ConvertChestHonorToAdditions(_chestStatus);
            }).Catch(e => {
                HandleError(e);
                var resourceException = e as ResourceException;
                if (resourceException == null || resourceException.Code != ResponseError.CLOSED_FOR_PLAYER) throw e;
            });
        }

        private void HandleError(Exception e) {
            var resourceException = e as ResourceException;
            if (resourceException != null && resourceException.Code == ResponseError.CLOSED_FOR_PLAYER) {
                BattleChestsEnabled = false;
            }
        }
    }
}
