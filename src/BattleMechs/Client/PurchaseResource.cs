/*
 * Builds purchase messages for the server. Init messages are built either from a SKU, currency and
 * price or from an IOffer, and register messages carry a store receipt, signature and transaction
 * id. PurchasePayload supplies the analytics source and the clanmate and battle ids.
 */
using System;
using Game.Core;
using Game.Offers;
using BattleMechs.Client.Message;

namespace BattleMechs.Client
{
	public class PurchaseResource : AbstractResource
	{
		public PurchaseResource() : base("purchase") {}

		public Holder Register(string receipt, string signature, Store store, PurchasePayload payload, string transactionId,
			string sku, Action<VerifyPurchaseResponse> action, ErrorCallback onError)
		{
			// payload must not be null; its ClanmateId and BattleId go to the constructor as
			// given, and an empty string fills one constructor argument.
			var message = new RegisterPurchaseMessage(receipt, signature, store, payload.ClanmateId, payload.BattleId, string.Empty, transactionId, sku)
			{
				analyticBundle = new AnalyticBundle(payload.Source),
				offerAnalytics = payload.OfferAnalytics,
			};

			// Every register message also carries the AppsFlyer device id.
			message.appsflyerData = new AppsflyerData
			{
				DeviceId = AppsFlyer.getAppsFlyerId()
			};

			return DoPost("register", message, action, onError);
		}

		public Holder Init(string sku, string currency, string price, PurchasePayload payload, string offerId, Action<BeanWithId> action,
			ErrorCallback onError)
		{
			var message = new PurchaseInitMessage();

			message.currency = currency;
			message.sku = sku;
			message.analyticBundle = new AnalyticBundle(payload.Source);
			message.quantity = 1;
			message.price = price;
			// Empty clanmate, battle and offer ids are sent as null rather than as empty strings.
			message.receiverId = string.IsNullOrEmpty(payload.ClanmateId) ? null : payload.ClanmateId;
			message.battleId = string.IsNullOrEmpty(payload.BattleId) ? null : payload.BattleId;
			message.OfferId = string.IsNullOrEmpty(offerId) ? null : offerId;
			message.Store = Store;

			return DoPost("init", message, action, onError);
		}
		
		public Holder InitWildOffer(IOffer offer, Action action, ErrorCallback onError)
		{
			var message = new PurchaseInitMessage
			{
				sku = offer.Sku,
				OfferId = offer.Id,
				quantity = 1,
			};

			return DoPost("init", message, action, onError);
		}
	}
}
