/*
 * Serves a fixed, in-memory set of player profiles in place of the network call. The constructor
 * builds profiles for ids "1" and "3", and DoRequest returns, synchronously, those profiles among
 * the requested ids. Ids outside that set are skipped, Total equals the number found, and no
 * Holder is returned.
 */
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Clans;
using Game.Requests;

namespace Game.Core {
    public class GetPlayersInfoMockRequest : GetPlayersInfoRequest {
        private readonly string[] IDS = { "1", "3" };

        private Dictionary<string, PlayerProfile> _profiles = new Dictionary<string, PlayerProfile>();

        public GetPlayersInfoMockRequest(List<string> ids, OnSuccess onSuccess, OnFailure onFailure = null, int retryCount = -1)
            : base(ids, onSuccess, onFailure, retryCount) {

            foreach (string id in IDS) {
                _profiles.Add(id, new PlayerProfile());
                Init(id, _profiles[id]);
            }
        }

        /// <summary>
        /// Fills a placeholder player whose name and tag are its id, at level 1 and last online at
        /// construction time.
        /// </summary>
        private void Init(string id, PlayerProfile profile) {
            profile.Player = new BattleMechs.Client.Api.V1.Players.Player();

            profile.Player.Id = id;
            profile.Player.LastOnlineTime = System.DateTime.UtcNow;
            profile.Player.Level = 1;
            profile.Player.Name = id;
            profile.Player.Tag = id;
        }

        protected override Holder DoRequest(System.Action<GetPlayersResponse> onSuccess, BattleMechs.Client.ErrorCallback onFailure) {
            List<PlayerProfile> players = new List<PlayerProfile>();

            Ids.ForEach((id) => {
                PlayerProfile profile;

                if (_profiles.TryGetValue(id, out profile)) {
                    players.Add(profile);
                }
            });

            GetPlayersResponse response = new GetPlayersResponse();

            response.Players = players;
            response.Total = players.Count;

            onSuccess(response);

            return null;
        }
    }
}
