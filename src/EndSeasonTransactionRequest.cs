/*
 * Fetches the end-of-season reward transaction from LeagueResource, using the shared Request base
 * class for retries: up to maxTryCount tries, 3 by default, with the timeout sequence below.
 */
using System;
using BattleMechs.Client.Api.V1.Leagues;
using static BattleMechs.Client.RestApiClient;
using Game.Core;
using Game.Requests;

public class EndSeasonTransactionRequest : Request<EndSeasonTransaction, EndSeasonTransactionRequest>
{
    /// <summary>
    /// Timeout sequence handed to the base Request; how each value is applied is decided there.
    /// </summary>
    private static readonly float[] Timeouts = { 1f, 3f, 5f, 10f };

    public EndSeasonTransactionRequest(OnSuccess onSuccess, OnFailure onFailure = null, int maxTryCount = 3)
        : base(onSuccess, onFailure, maxTryCount, Timeouts)
    {
    }

    protected override Holder DoRequest(Action<EndSeasonTransaction> onSuccess, BattleMechs.Client.ErrorCallback onFailure)
    {
        return LeagueResource.GetEndSeasonTransaction(onSuccess, onFailure);
    }
}
