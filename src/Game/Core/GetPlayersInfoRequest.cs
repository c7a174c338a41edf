/*
 * Requests player info for a list of ids through the REST client's friend resource. It passes a
 * fixed timeout table to the base Request for retries.
 */
using BattleMechs.Client.Api.V1.Clans;
using Game.Requests;
using BattleMechs.Client;
using System.Collections.Generic;

namespace Game.Core {
    public class GetPlayersInfoRequest : Request<GetPlayersResponse, GetPlayersInfoRequest> {
        /// <summary>
        /// Timeout table handed to the base request along with retryCount.
        /// </summary>
        static private readonly float[] TIMEOUTS = { 1, 3, 5, 10 };

        private List<string> _ids;

        public GetPlayersInfoRequest(List<string> ids, OnSuccess onSuccess, OnFailure onFailure = null, int retryCount = -1)
            : base(onSuccess, onFailure, retryCount, TIMEOUTS) {
            _ids = ids;
        }

        /// <summary>
        /// Returns a copy, so subclasses cannot change the stored id list.
        /// </summary>
        protected List<string> Ids {
            get {
                return new List<string>(_ids);
            }
        }

        protected override Holder DoRequest(System.Action<GetPlayersResponse> onSuccess, ErrorCallback onFailure) {
            return RestApiClient.FriendResource.GetFriendsInfo(_ids, onSuccess, onFailure);
        }
    }
}
