/*
 * Runs as a service between Begin and End. Begin subscribes to three mail types, announces Running
 * and loads the list; End undoes each step and empties both lists. A load replaces every offer and
 * popup, prices real-money offers from MoneyController, and links each popup to its offers by id.
 * OnCollectionChanged is the single path that refreshes states: it asks each offer for its next
 * change time and schedules one coroutine to run just after the earliest. Read marks, price
 * updates, purchases and loads all end in that refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Offer;
using BattleMechs.Client.Message.Popup;
using Game.Core;
using Game.Mail;
using Game.Requests;
using Offers;
using UnityEngine;

namespace Game.Offers
{
    /// <summary>
    /// Keeps the player's offers and offer popups from the server's "offer/list": wraps each offer,
    /// prices real-money offers with the store's products, keeps each offer's state up to date with
    /// the server time and the player's level, marks offers and popups read, and starts purchases.
    /// Listeners follow it through OfferManagerStateChanged, OfferCollectionUpdated and
    /// PopupCollectionUpdated.
    /// </summary>
    public class OfferManager : Service,
        IMailSubscriber<TriggeredOfferMailMessage>,
        IMailSubscriber<ProductsUpdatedMailMessage>,
        IMailSubscriber<OfferPurchaseFinished>
    {
        /// <summary>
        /// Notification type that triggers a reload; other triggered notifications are ignored.
        /// </summary>
        private const string NewOffersNotification = "NEW_OFFERS";
        /// <summary>
        /// Retry count and timeouts handed to every OfferListRequest; the request decides how to
        /// apply them.
        /// </summary>
        private const int ListRetryCount = 2;
        private static readonly float[] ListTimeouts = { 1f, 5f };

        /// <summary>
        /// Concrete Offer objects are kept so the manager can set read time, purchase count and
        /// prices; callers only get them as IOffer.
        /// </summary>
        private readonly List<Offer> _offers = new List<Offer>();
        private readonly List<Popup> _popups = new List<Popup>();

        /// <summary>
        /// Non-null while a list request runs; both callbacks clear it so the next LoadOffers can
        /// start again.
        /// </summary>
        private OfferListRequest _listRequest;
        /// <summary>
        /// The one pending refresh coroutine; StopUpdates runs before every new one is started, so
        /// at most one waits at a time.
        /// </summary>
        private Coroutine _updateCoroutine;

        public OfferManagerState State { get; private set; }

        public List<Popup> Popups
        {
            // The live list, not a copy: it changes on reload and in MarkPopupAsRead.
            get { return _popups; }
        }

        public override void Begin()
        {
            MailMessenger.Subscribe<TriggeredOfferMailMessage>(this);
            MailMessenger.Subscribe<ProductsUpdatedMailMessage>(this);
            MailMessenger.Subscribe<OfferPurchaseFinished>(this);
            State = OfferManagerState.Running;
            MailMessenger.AddMessageToInbox(new OfferManagerStateChanged(State));
            LoadOffers();
        }

        public override void End()
        {
            MailMessenger.Unsubscribe<TriggeredOfferMailMessage>(this);
            MailMessenger.Unsubscribe<ProductsUpdatedMailMessage>(this);
            MailMessenger.Unsubscribe<OfferPurchaseFinished>(this);
            // Any list request in flight and the pending refresh are stopped before the lists are
            // emptied.
            Request.Stop(ref _listRequest);
            StopUpdates();
            _offers.Clear();
            _popups.Clear();
            State = OfferManagerState.Stopped;
            MailMessenger.AddMessageToInbox(new OfferManagerStateChanged(State));
        }

        /// <summary>
        /// Asks the server for the offers again (with retries); a request already running is left
        /// to finish.
        /// </summary>
        public void LoadOffers()
        {
            // While a load is active, further triggers cause no extra server call; that load's
            // result serves them all.
            if (_listRequest != null && _listRequest.IsActive())
            {
                return;
            }
            _listRequest = new OfferListRequest(OnOffersLoaded, OnOffersLoadFailed, ListRetryCount, ListTimeouts);
            _listRequest.Start();
        }

        public List<IOffer> GetOffersByType(string type)
        {
            // Type is compared with ==, so the match is ordinal and case-sensitive.
            return FindOffers(offer => offer.Type == type);
        }

        public List<IOffer> FindOffers(Predicate<IOffer> match)
        {
            // Covers every loaded offer, shown or not, in load order; the result is a new list,
            // empty when nothing matches.
            var result = new List<IOffer>();
            foreach (var offer in _offers)
            {
                if (match(offer))
                {
                    result.Add(offer);
                }
            }
            return result;
        }

        /// <summary>
        /// The offers to show, in the server's order: running (read or unread), priced and not sold
        /// out.
        /// </summary>
        public List<IOffer> FindOffersToShow()
        {
            return FindOffers(IsShown);
        }

        public int GetUnreadCount()
        {
            // Counts only the unread offers among those FindOffersToShow would return.
            return FindOffers(offer => IsShown(offer) && offer.State == OfferState.Unread).Count;
        }

        public void UpdateOfferState(Offer offer)
        {
            if (offer != null)
            {
                // The next-change time this returns is dropped, so no refresh is scheduled from
                // here.
                offer.UpdateState(Now, Player.level);
            }
        }

        public void MarkOffersAsRead(Dictionary<string, OfferAnalytics> offers)
        {
            MarkOffersAsRead(offers, null, null);
        }

        /// <summary>
        /// Marks the unread offers among the given ones read now, here and on the server; with none
        /// left to mark, onSuccess is called at once.
        /// </summary>
        public void MarkOffersAsRead(Dictionary<string, OfferAnalytics> offers, Action<OfferMarkAsReadMessage> onSuccess, ErrorCallback onFailure)
        {
            // Ids that are not loaded, or whose offer is already read, are skipped. Example: A
            // unread, B read and C unknown sends only A.
            var toMark = new Dictionary<string, OfferAnalytics>();
            // One timestamp for the whole batch, so offers marked together share a read time.
            var now = Now;
            foreach (var pair in offers)
            {
                var offer = FindOffer(pair.Key);
                if (offer == null || offer.Read)
                {
                    continue;
                }
                toMark[pair.Key] = pair.Value;
                // The read time is set locally before the server answers, and nothing here undoes
                // it if the call fails.
                offer.SetReadTime(now);
                UpdateOfferState(offer);
            }

            // With nothing to mark, no request, mail or refresh happens; onSuccess gets an empty
            // message.
            if (toMark.Count == 0)
            {
                if (onSuccess != null)
                {
                    onSuccess(new OfferMarkAsReadMessage());
                }
                return;
            }

            // Null popup ids make this call mark offers only. The mail and the refresh follow at
            // once, without waiting for the server's answer.
            RestApiClient.OfferResource.MarkAsRead(toMark, null, onSuccess, onFailure);
            MailMessenger.AddMessageToInbox(new OffersMarkedAsRead());
            OnCollectionChanged();
        }

        /// <summary>
        /// A read popup is not shown again: it leaves the list here and is marked read on the
        /// server.
        /// </summary>
        public void MarkPopupAsRead(HashSet<string> popupIds)
        {
            // RemoveAll returns how many popups matched; with none, nothing is sent. Otherwise the
            // whole id set goes to the server, including ids with no popup here.
            if (_popups.RemoveAll(p => popupIds.Contains(p.Id)) == 0)
            {
                return;
            }
            RestApiClient.OfferResource.MarkAsRead(null, popupIds, null, null);
            MailMessenger.AddMessageToInbox(new PopupCollectionUpdated());
        }

        /// <summary>
        /// Starts a purchase of a shown offer through the purchase queue; returns null when the
        /// offer can't be bought now.
        /// </summary>
        public IPurchase PurchaseOffer(IOffer offer, OfferAnalytics analytics)
        {
            // Only offers that IsShown accepts can be bought, so a sold-out, unready or
            // non-running offer gives null.
            if (offer == null || !IsShown(offer))
            {
                return null;
            }

            IPurchase purchase;
            switch (offer.PurchaseModel)
            {
                case OfferPurchaseModel.ByReal:
                    // A real-money WildOffer gets its own purchase class; every other real-money
                    // offer uses OfferPurchaseByReal.
                    purchase = offer is WildOffer
                        ? new WildOfferPurchase(offer, analytics)
                        : new OfferPurchaseByReal(offer, analytics);
                    break;
                case OfferPurchaseModel.ByInGameCurrency:
                    purchase = new OfferPurchaseByInGameCurrency(offer, analytics);
                    break;
                // Any other purchase model starts nothing.
                default:
                    return null;
            }

            // The purchase count changes only later, when OfferPurchaseFinished arrives with
            // Success.
            ApplicationContext.PurchaseManager.Execute(purchase);
            return purchase;
        }

        public void MailReceived(TriggeredOfferMailMessage message)
        {
            foreach (var notification in message.NotificationMessage)
            {
                // The first NEW_OFFERS entry is enough; the rest of the batch is not checked.
                if (notification.type == NewOffersNotification)
                {
                    LoadOffers();
                    return;
                }
            }
        }

        public void MailReceived(ProductsUpdatedMailMessage message)
        {
            // Store products changed, so real-money offers are repriced and their states
            // recomputed.
            UpdatePrices();
            OnCollectionChanged();
        }

        /// <summary>
        /// A bought offer counts one purchase more; a sold-out one stops being shown.
        /// </summary>
        public void MailReceived(OfferPurchaseFinished message)
        {
            var offerPurchase = message.Purchase as IOfferPurchase;
            // Failed purchases, and purchases that are not offer purchases, leave the offers
            // untouched.
            if (message.PurchaseResult != PurchaseResult.Success || offerPurchase == null)
            {
                return;
            }
            // Looking the offer up by id means the count goes to the offer loaded now, even if a
            // reload replaced the object the purchase holds; an offer no longer listed is ignored.
            var offer = FindOffer(offerPurchase.Offer.Id);
            if (offer == null)
            {
                return;
            }
            // The count rises by one here; the refresh that follows recomputes every state.
            offer.SetPurchaseCount(offer.PurchaseCount + 1);
            OnCollectionChanged();
        }

        private static long Now
        {
            // Server time in milliseconds, the same unit as the change times offers return, as
            // UpdateAt's division by 1000 shows.
            get { return ServerTimeUtils.currentServerTime; }
        }

        private static bool IsShown(IOffer offer)
        {
            // Example: an unread offer that is not sold and is ready passes; the same offer once
            // sold, or in any state other than Read or Unread, does not.
            return (offer.State == OfferState.Read || offer.State == OfferState.Unread)
                && !offer.Sold && offer.IsReadyToShow();
        }

        private Offer FindOffer(string id)
        {
            return _offers.Find(o => o.Id == id);
        }

        private void OnOffersLoaded(OfferListRequest request)
        {
            // Cleared first so that a later LoadOffers can start a new request.
            _listRequest = null;
            OfferListMessage message = request.Response;
            // The old lists are emptied even for a null response, which leaves both lists empty.
            _offers.Clear();
            _popups.Clear();

            if (message != null && message.offers != null)
            {
                foreach (var offerMessage in message.offers)
                {
                    // Offers of unknown types are skipped.
                    var offer = OfferFactory.CreateOffer(offerMessage);
                    if (offer != null)
                    {
                        _offers.Add(offer);
                    }
                }
            }
            // Prices are set before the refresh in OnCollectionChanged, so states are computed
            // with current prices.
            UpdatePrices();

            if (message != null && message.popups != null)
            {
                foreach (var popupMessage in message.popups)
                {
                    // Popups are built after the offers because their offers are looked up by id
                    // in the offer list.
                    _popups.Add(new Popup(popupMessage, FindPopupOffers(popupMessage)));
                }
            }

            OnCollectionChanged();
            MailMessenger.AddMessageToInbox(new PopupCollectionUpdated());
        }

        private void OnOffersLoadFailed(OfferListRequest request)
        {
            // On failure the lists keep their previous contents; only the request is forgotten.
            _listRequest = null;
        }

        private List<IOffer> FindPopupOffers(PopupMessage popupMessage)
        {
            var offers = new List<IOffer>();
            // Source ids with no loaded offer are skipped, so a popup may hold fewer offers than
            // ids, or none at all.
            if (popupMessage.sourceIds != null)
            {
                foreach (var id in popupMessage.sourceIds)
                {
                    var offer = FindOffer(id);
                    if (offer != null)
                    {
                        offers.Add(offer);
                    }
                }
            }
            return offers;
        }

        private void UpdatePrices()
        {
            foreach (var offer in _offers)
            {
                // Only offers whose real price is a Real are repriced; the others keep their
                // prices.
                var real = offer.RealPrice as Real;
                if (real == null)
                {
                    continue;
                }
                var fake = offer.FakePrice as Real;
                // Both prices are resolved by sku through MoneyController; a fake price that is
                // not a Real is passed as null.
                offer.UpdatePrices(MoneyController.ProductBySku(real.Sku),
                    fake != null ? MoneyController.ProductBySku(fake.Sku) : null);
            }
        }

        /// <summary>
        /// Brings every offer's state up to date and waits for the nearest change.
        /// </summary>
        private void OnCollectionChanged()
        {
            // The earlier wait is stopped first, so each refresh replaces it with one based on the
            // new states.
            StopUpdates();
            long? next = UpdateStates();
            // Without a coroutine runner no later refresh is scheduled, and states advance only on
            // the next call.
            if (next.HasValue && ApplicationContext.CoroutineRunner != null)
            {
                _updateCoroutine = ApplicationContext.CoroutineRunner.Start(UpdateAt(next.Value));
            }
            MailMessenger.AddMessageToInbox(new OfferCollectionUpdated());
        }

        private long? UpdateStates()
        {
            // Keeps the earliest next-change time across offers, or null if none reports one.
            // Example: 5000, null and 3000 give 3000.
            long? next = null;
            var now = Now;
            foreach (var offer in _offers)
            {
                var time = offer.UpdateState(now, Player.level);
                if (time.HasValue && (!next.HasValue || time.Value < next.Value))
                {
                    next = time;
                }
            }
            return next;
        }

        private IEnumerator UpdateAt(long time)
        {
            // A time already past refreshes at once without waiting. Example: 4500 ms ahead waits
            // 4.5 + 1 = 5.5 real seconds.
            var delay = time - Now;
            if (delay > 0)
            {
                // The states are checked just after the time, as both ends of an offer's time count.
                yield return new WaitForSecondsRealtime(delay / 1000f + 1f);
            }
            // Cleared before OnCollectionChanged so that its StopUpdates does not stop this
            // coroutine while it runs.
            _updateCoroutine = null;
            OnCollectionChanged();
        }

        private void StopUpdates()
        {
            // Safe to call when nothing is scheduled: the checks reduce it to clearing the field.
            if (_updateCoroutine != null && ApplicationContext.CoroutineRunner != null)
            {
                ApplicationContext.CoroutineRunner.Stop(_updateCoroutine);
            }
            _updateCoroutine = null;
        }
    }
}
