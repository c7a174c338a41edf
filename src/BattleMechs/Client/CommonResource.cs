/*
 * Groups general calls that belong to no single feature: custom parameters, server time, garage
 * and badge state, inbox reads, ratings, promo codes and advertising registration. Most go through
 * the inherited DoGet and DoPost. GetServerTime uses ApplicationContext.HangarClient, and Badge
 * picks between the two transports at call time.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Reports;
using Game.Core;

namespace BattleMechs.Client
{
    public class CommonResource : AbstractResource
	{
		public CommonResource() : base(string.Empty)
		{
		}

	    public Holder CustomParams(Action<CustomParamsMessage> action, ErrorCallback onError)
		{
			return DoGet("customparams", action, onError);
		}

		public Holder time(Action<long> action, ErrorCallback onError)
		{
			// The TimeMessage is unwrapped here, so the caller's action receives only its millis
			// value as a long.
			return DoGet("time", (TimeMessage timeMessage) => action.Invoke(timeMessage.millis), onError);
		}

		public Holder PromoCode(string code, Action<VerifyPurchaseResponse> action, ErrorCallback onError)
        {
			// The promo code is sent as the id of a BeanWithId, and the reply is typed as a
			// VerifyPurchaseResponse.
			return DoPost("promocode", new BeanWithId(code), action, onError);
        }

		public Holder Garage(List<IdWithLong> viewedQuests, 
			Action<GarageMessage> action, ErrorCallback onError)
		{
			// Garage and GarageWithTypes build the same request, with the inherited Store and the
			// viewed quest list. They differ only in the path: "garage2" versus
			// "garagewithtypes2".
			var request = new GarageRequestMessage(0L)
			{
				Store = Store,
				questsLastModificationViewed = viewedQuests
			};

			return DoPost("garage2", request, action, onError);
		}

        public Holder GarageWithTypes(List<IdWithLong> viewedQuests, Action<GarageMessage> action, ErrorCallback onError)
        {
            var request = new GarageRequestMessage(0L)
            {
                Store = Store,
                questsLastModificationViewed = viewedQuests
            };

            return DoPost("garagewithtypes2", request, action, onError);
        }
	
		public Holder Suggestion(Action<SuggestionMessage> onOk, ErrorCallback onError)
		{
			// Uses the DoGet overload with an extra argument set to null; CustomParams and
			// MatchMakingParams use the shorter form.
			return DoGet("suggestion", null, onOk, onError);
		}

		public Holder Badge(List<IdWithLong> viewedQuests, long clansLastSync, Action<BadgeResponseMessage> action, ErrorCallback onError)
		{
			var req = new BadgeRequestMessage(0, clansLastSync);
			
			req.questsLastModificationViewed = viewedQuests;

			// When Player.clansDisabled is set, the badge request is posted through this resource.
			// Otherwise the same request goes to the hangar client under the path "badge". The
			// clansLastSync value is in the request either way.
			if (Player.clansDisabled)
			{
				return DoPost("badge", req, action, onError);
			}
			else
			{
				return ApplicationContext.HangarClient.Request("badge", req, action, onError);
			}		
		}

		public Holder ReadInbox(String id, 
			Action<InboxResponseMessage> action, ErrorCallback onError)
		{
			return DoPost("inbox/read", new BeanWithId(id), action, onError);
		}

		public Holder AllTypes(Action<AllTypesMessage> action, ErrorCallback onError)
		{
			return DoGet("types", null, action, onError);
		}
				
		public Holder RateResponse(String response, Action onOk, ErrorCallback onError)
		{
			return DoPost("rateResponse", new BeanWithId(response), onOk, onError);
		}

		public Holder MatchMakingParams(Action<MatchMakingParams> onOk, ErrorCallback onError)
		{
			return DoGet("matchmakingparams", onOk, onError);
		}
		
		public Holder GetServerTime(Action<ServerTime> onOk, ErrorCallback onError)
		{
			return ApplicationContext.HangarClient.Request("v1/server_time", null, onOk, onError);
		}

		public Holder RateApp(string choice, string feedback, Collection<string> options, Action onOk, ErrorCallback onError)
		{
			// The choice goes in id, the free-text feedback in text and the selected options in
			// rates.
			var msg = new RateAppMessage();
			msg.id = choice;
			msg.text = feedback;
			msg.rates = options;

			return DoPost("rateApp", msg, onOk, onError);
		}
		
		public Holder RegisterAdvertising(string advId,
			Action<IdWithMessage> onOk, ErrorCallback onError)
		{
			// A single id wrapped in a BeanWithId is posted to "v2/adv/register".
			return DoPost("v2/adv/register", new BeanWithId(advId), onOk, onError);
		}
        
        public Holder RegisterAdvertising(string campaign, string appsflyerId, string adsId,
			Action<IdWithMessage> onOk, ErrorCallback onError)
        {
            // This overload sends the campaign, AppsFlyer device id, advertising id and the
            // inherited Store to "v3/adv/register" instead.
            var request = new RegisterAdvMessage
            {
                AdvCompaignId = campaign,
                AppsflyerDeviceId = appsflyerId,
                AdvertisingIdentifier = adsId,
                Store = Store
            };
            return DoPost("v3/adv/register", request, onOk, onError);
        }
    }

    /// <summary>
    /// Upper-case string tokens; RateResponse itself sends whatever string it is given.
    /// </summary>
    public class RateResponses
    {
        public static String RATE = "RATE";
        public static String LATER = "LATER";
        public static String DONT_SHOW = "DONT_SHOW";
    }
    
    /// <summary>
    /// Lower-case string tokens kept apart from RateResponses, with a different spelling for LATER.
    /// </summary>
    public class RateAppResponses
    {
        public static String YES = "yes";
        public static String LATER = "later";
        public static String NO = "no_close_ticket";
        public static String NO_SEND = "no_send_ticket";
    }
}
