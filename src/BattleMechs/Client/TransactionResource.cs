/*
 * Registers a purchase by posting the inbox id, payload and signature as a
 * RegisterTransactionMessage to transaction/register; the result arrives in action as a
 * VerifyPurchaseResponse.
 */
using System;
using Game.Core;
using BattleMechs.Client.Message;

namespace BattleMechs.Client
{
    public class TransactionResource : AbstractResource
	{
		public TransactionResource() : base("transaction")
		{
		}

        public Holder Register(string inboxId, string payload, string signature, Action<VerifyPurchaseResponse> action, ErrorCallback onError)
		{
            var message = new RegisterTransactionMessage();
            message.inboxId = inboxId;
            message.payload = payload;
            message.signature = signature;

            return DoPost("register", message, action, onError);
		}
	}
}
