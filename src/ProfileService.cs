/*
 * Profile service that renders a mech preview into a render texture and starts the two profile
 * requests. It adapts the requests' typed response callbacks to plain success and error actions.
 * Begin and End do nothing.
 */
using BattleMechs.Client.Message;
using GameUI;
using UnityEngine;
using Game.Core;
using System;
using BattleMechs.Client.Api.V1.Clans;
using System.Collections.Generic;
using Scripts.Utils;

public class ProfileService : Service
{
    public ProfileService() { }

    public override void Begin() { }

    public override void End() { }

    public void PicMech(RenderTexture destination, MechViewMessage mechViewMessage)
    {
        var skin = Game.Resource.AbstractFullInfo.FullSkinId(mechViewMessage.typeId, mechViewMessage.skin);
        // The mech is rendered with its full skin id and its equipment onto a fully transparent
        // background.
        CaptureEnvironment.RenderMechById(mechViewMessage.typeId, skin, EquipmentFactory.GetEquipment(mechViewMessage), destination, new Color(0f, 0f, 0f, 0f), null, false);
    }

    public PlayerViewInfoRequest LoadProfileData(string profileId, Action<PlayerViewMessage> onSuccess, Action onError, int retryCount = -1)
    {
        var request = new PlayerViewInfoRequest(profileId,
            (response) =>
            {
                onSuccess.SafeInvoke(response.Response);
            }, response =>
            {
                // The failure details are dropped; the caller only learns that an error happened.
                onError.SafeInvoke();
            },
            retryCount
        );

        request.Start();
        // Returns null when the request already reports itself closed right after Start, and the
        // running request otherwise.
        return request.IsClosed() ? null : request;
    }

    public GetPlayersInfoRequest LoadClanAndLeagueData(string profileId, Action<PlayerProfile> onSuccess, Action onError, int retryCount = -1)
    {
        var request = new GetPlayersInfoRequest(new List<string> { profileId },
            (response) =>
            {
                var playersResponse = response.Response;
                // Only the first player is reported; a null response or an empty player list calls
                // neither onSuccess nor onError.
                if (playersResponse != null && playersResponse.Players.Count > 0)
                    onSuccess.SafeInvoke(playersResponse.Players[0]);
            }, response =>
            {
                onError.SafeInvoke();
            },
            retryCount
        );

        request.Start();
        return request.IsClosed() ? null : request;
    }
}
