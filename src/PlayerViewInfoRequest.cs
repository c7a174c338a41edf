/*
 * Wraps the player-view REST call for one profile id as a retryable request with a fixed timeout
 * table.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Requests;
using static BattleMechs.Client.RestApiClient;

public class PlayerViewInfoRequest : Game.Requests.Request<PlayerViewMessage, PlayerViewInfoRequest>
{
    private string _profileID;

    public PlayerViewInfoRequest(string profileID, OnSuccess onSuccess, OnFailure onFailure, int retryCount = -1)
        : base(onSuccess, onFailure, retryCount, _timeouts)
    {
        _profileID = profileID;
    }

    protected override Holder DoRequest(System.Action<PlayerViewMessage> onSuccess, ErrorCallback onFailure)
    {
        return RestApiClient.PlayerResource.PlayerViewInfo(_profileID, onSuccess, onFailure);
    }

    /// <summary>
    /// Four timeout values handed to the base request through the constructor.
    /// </summary>
    private static readonly float[] _timeouts = { 1f, 3f, 5f, 10f };
}
