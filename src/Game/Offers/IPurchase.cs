/*
 * Purchase contract: launch or cancel it, and a Finished event carries the purchase, its result
 * and the verify response. Also declares purchase state and result enums.
 */
using System;
using BattleMechs.Client.Message;

namespace Game.Offers
{
    public enum PurchaseState
    {
        Created,
        Running,
        Finished
    }

    public enum PurchaseResult
    {
        Unknown = 0,
        Timeout = 1,
        ValidationFailure = 2,
        ServerError = 3,
        PurchasesLimitExceeded = 4,
        Canceled = 5,
        ProductNotFound = 6,

        NotEnoughMoney = 7,
        Forbidden = 8,

        AlreadyOwn = 9,

        /// <summary>
        /// Success is 255, far from the failure codes 0 to 9, so every other defined result is a
        /// failure.
        /// </summary>
        Success = 255, 
    }

    public interface IPurchase
    {
        event Action<IPurchase, PurchaseResult, VerifyPurchaseResponse> Finished;

        void Launch();

        void Cancel();
    }
}
