/*
 * Client calls for the server's offer endpoints: fetching the offer list, marking offers and
 * popups as read, and buying an offer. Each method passes its callbacks to the base class and
 * returns the Holder it gets back.
 */
using BattleMechs.Client.Message.Offer;
using Game.Core;
using Scripts.Utils;
using System;
using System.Collections.Generic;

namespace BattleMechs.Client
{
    public class OfferResource : AbstractResource
    {
        public OfferResource() : base("offer") { }

        public Holder GetOfferList(Action<OfferListMessage> action, ErrorCallback onError)
        {
            return DoGet("list", action, onError);
        }

        public Holder MarkAsRead(Dictionary<string, OfferAnalytics> offerIds, HashSet<string> popupIds, Action<OfferMarkAsReadMessage> action, ErrorCallback onError)
        {
            // A null offerIds or popupIds leaves that part of the message unset, so no empty list
            // is sent for it.
            var myMessage = new OfferMarkAsReadMessage();
            if (offerIds != null)
            {
                myMessage.offers = new List<OfferMarkAsReadMessage.OfferData>();
                var keys = new List<string>(offerIds.Keys);
                foreach (var i in keys)
                {
                    myMessage.offers.Add(new OfferMarkAsReadMessage.OfferData { id = i, analytics = offerIds[i] });
                }
            }

            if (popupIds != null)
            {
                myMessage.popups = new List<string>(popupIds);
            }

            // The success callback receives the request message that was posted, not a reply
            // parsed from the server.
            return DoPost("mark-as-read", myMessage, () => action.SafeInvoke(myMessage), onError);
        }

        public Holder PurchaseOffer(string id, OfferAnalytics analytics, Action<Message.VerifyPurchaseResponse> action, ErrorCallback onError)
        {
            var msg = new OfferBuyMessage { id = id, analytics = analytics };
            return DoPost("purchase", msg, action, onError);
        }
    }
}
