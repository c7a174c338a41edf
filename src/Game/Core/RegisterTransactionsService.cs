/*
 * Sends a purchase payload and signature to the server for verification, applies the verified
 * response to the menu wallet, and then notifies the caller. Each call builds a private request,
 * keeps it in a set while it is in flight, and starts it. The success and failure handlers remove
 * it from the set again, and End stops any requests still pending. A failure shows a localized
 * popup instead of calling the caller back.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Localization;
using Game.Logger;
using Game.Requests;
using Scripts.Utils;

namespace Game.Core
{
    public class RegisterTransactionsService : Service
    {
        /// <summary>
        /// One verification call. The three strings are captured at construction and handed
        /// unchanged to the transaction resource when the base request runs it.
        /// </summary>
        private class RegisterTransactionRequest : Request<VerifyPurchaseResponse, RegisterTransactionRequest>
        {
            private readonly string _profileInboxId;
            private readonly string _payload;
            private readonly string _signature;

            public RegisterTransactionRequest(string profileInboxId, string payload, string signature, OnSuccess onSuccess, OnFailure onFailure, int retryCount)
                : base(onSuccess, onFailure, retryCount, null)
            {
                _profileInboxId = profileInboxId;
                _payload = payload;
                _signature = signature;
            }

            protected override Holder DoRequest(Action<VerifyPurchaseResponse> onSuccess, ErrorCallback onFailure)
            {
                return RestApiClient.TransactionResource.Register(_profileInboxId, _payload, _signature, onSuccess,
                    onFailure);
            }
        }

        private const string TransactionFailed = "events/birthday2017/starter_gift/error";
        /// <summary>
        /// Zero is handed to the request base as its retry count.
        /// </summary>
        private const int RetryCount = 0;

        private readonly HashSet<RegisterTransactionRequest> _requests = new HashSet<RegisterTransactionRequest>();

        public override void Begin()
        {
        }

        public override void End()
        {
            foreach (var request in _requests) 
                request.Stop();
        }

        public Holder RegisterTransaction(string profileInboxId, string payload, string signature, Action onSuccess)
        {
            // This holder is returned to the caller. The caller's callback runs only while
            // outerHolder.SafeCheck() is true, but the wallet update in OnSuccess happens either
            // way.
            var outerHolder = new SimpleHolder();
            var rtr = new RegisterTransactionRequest(profileInboxId, payload, signature, request =>
            {
                OnSuccess(request);
                if (outerHolder.SafeCheck())
                    onSuccess.SafeInvoke();
            }, OnFail, RetryCount);
            // The request is added before Start so that it is already in the set when its handlers
            // remove it, and so that End can stop it.
            _requests.Add(rtr);
            rtr.Start();
            return outerHolder;
        }

        private void OnSuccess(RegisterTransactionRequest request)
        {
            MenuContext.Wallet.Apply(request.Response);
            _requests.Remove(request);
        }

        private void OnFail(RegisterTransactionRequest request)
        {
            _requests.Remove(request);
            GameUI.UniversalPopup.CreateSimple(Localization.Localization.GetText(TransactionFailed), null);
        }
    }
}
