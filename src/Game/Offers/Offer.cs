/*
 * Wraps a server offer message and derives client-side data from it. AttachData builds the items,
 * real and fake prices, purchase model, SKU, discount and template string, and DetachData clears
 * them. Subclasses compute state and time-to-live from the time and player level. UpdateState
 * applies that state unless Invalidate was called. State and purchase-count events fire only when
 * the value actually changes. Offers paid with real money can have their prices rebuilt later from
 * store products.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BattleMechs.Client.Message.Offer;
using BattleMechs.Client.Message.Offer.Item;
using BattleMechs.Client.Message.Offer.Price;
using Game.Mail;

namespace Game.Offers
{
    public abstract class Offer : Wrapper<OfferMessage>, IOffer
    {
        public string Id
        {
            get { return Data.id; }
        }

        public string Type
        {
            get { return Data.type; }
        }

        public IOfferPrice RealPrice
        {
            get { return _realPrice; }
        }

        public IOfferPrice FakePrice
        {
            get { return _fakePrice; }
        }

        /// <summary>
        /// A positive server discount is a whole percentage turned into a fraction, so 30 becomes
        /// 0.3; otherwise the discount computed from prices is used.
        /// </summary>
        public float Discount
        {
            get { return ServerDiscount > 0 ? ServerDiscount/100f : _discount; }
        }

        public bool HasFrame { get { return Data.hasFrame; } }       

        public string Template
        {
            get { return _template; }
        }

        public int ServerDiscount
        {
            get { return Data.discount; }
        }

        public virtual string DiscountKey { get { return "feature/offer/discount"; } }

        public virtual bool ShowFakePrice { get { return true; } }

        public List<IOfferItem> Items
        {
            // A new list is returned on each call, so callers cannot change the offer's own item
            // list.
            get { return new List<IOfferItem>(_items); }
        }

        public bool Read
        {
            get { return ReadTime.HasValue; }
        }

        public long? ReadTime
        {
            get { return Data.firstReadTime; }
        }

        public OfferState State
        {
            get { return _state; }
        }

        public OfferPurchaseModel PurchaseModel
        {
            get { return _purchaseModel; }
        }

        public string Sku
        {
            get { return _sku; }
        }

        public int PurchaseCount
        {
            get { return Data.buyCount; }
        }

        public int MaxPurchaseCount
        {
            get { return Data.maxBuyCount; }
        }

        public bool Sold
        {
            // Sold only when purchases are limited and the count has reached the maximum: max 3
            // with count 3 is sold, while max 0 means unlimited and is never sold.
            get { return !UnlimitedPurchase && !(PurchaseCount < MaxPurchaseCount); }
        }

        public bool UnlimitedPurchase
        {
            get { return MaxPurchaseCount <= 0; }
        }

        /// <summary>
        /// The server duration is in minutes, so 90 becomes 5,400,000 ms.
        /// </summary>
        protected long DurationInMilliseconds { get { return Data.duration * 60L * 1000L; } }
        
        public event Action<IOffer> PurchaseCountChanged;
        public event Action<IOffer> StateChanged;

        private List<IOfferItem> _items;
        private IOfferPrice _realPrice;
        private IOfferPrice _fakePrice;
        private float _discount;
        private string _template;
        private bool _invalidated;
        private string _sku;
        /// <summary>
        /// State starts Invalidated and the purchase model Undefined until data is attached and a
        /// state is computed.
        /// </summary>
        private OfferState _state = OfferState.Invalidated;
        private OfferPurchaseModel _purchaseModel = OfferPurchaseModel.Undefined;

        protected Offer()
        {
        }

        public abstract long GetTtl(long time);

        public void Invalidate()
        {
            // The flag is sticky: UpdateState keeps reporting Invalidated until DetachData clears
            // it.
            _invalidated = true;
            SetState(OfferState.Invalidated);
        }

        public long? UpdateState(long time, int playerLevel)
        {
            SetState(_invalidated ? OfferState.Invalidated : ComputeState(time, playerLevel));
            // Returns the time the subclass wants for the next state update, or null.
            return GetNextUpdateTime();
        }

        protected abstract OfferState ComputeState(long time, int playerLevel);

        protected abstract long? GetNextUpdateTime();

        public virtual void SetReadTime(long time)
        {
            // Only the first read time is kept; later calls leave it unchanged.
            if (Data.firstReadTime != null)
            {
                return;
            }
            Data.firstReadTime = time;
        }

        public bool UpdatePrices(MoneyController.Product realProduct, MoneyController.Product fakeProduct)
        {
            // Only real-money offers take store product prices; any other model returns false and
            // changes nothing.
            if (_purchaseModel != OfferPurchaseModel.ByReal)
            {
                return false;
            }
            var result = PriceFactory.CreatePrices(this, Data.price, realProduct, fakeProduct);
            // If no prices can be built, the old prices stay in place; the purchase model and SKU
            // are never touched here.
            if (result == null)
            {
                return false;
            }
            _realPrice = result.Actual;
            _fakePrice = result.Fake;
            _discount = result.Discount;
            return true;
        }

        public void SetPurchaseCount(int value)
        {
            if (Data.buyCount != value)
            {
                Data.buyCount = value;
                if (PurchaseCountChanged != null)
                {
                    PurchaseCountChanged.Invoke(this);
                }
            }
        }

        public bool IsReadyToShow()
        {
            var realPriceIsReady = _realPrice != null && _realPrice.IsAvailable;
            // A missing fake price is allowed, but one that exists must be available, just as the
            // real price must exist and be available.
            var isFakePriceReady = _fakePrice == null || (_fakePrice != null && _fakePrice.IsAvailable);
            return realPriceIsReady && isFakePriceReady;
        }

        private void SetState(OfferState state)
        {
            if (_state != state)
            {
                _state = state;
                if (StateChanged != null)
                {
                    StateChanged.Invoke(this);
                }
            }
        }

        protected long ComputeTtl(long time, long start, long duration)
        {
            // Time before the start counts as zero elapsed, and the result never drops below zero:
            // start 1000, duration 500, time 1200 leaves 300.
            var passed = Math.Max(time - start, 0);
            return Math.Max(duration - passed, 0);
        }

        private const char Divisor = '-';
        private const int RoundFactor = 5;

        private static string Serialize(IList<int> template)
        {
            if (template == null)
            {
                return string.Empty;
            }
            var count = template.Count;
            var builder = new StringBuilder();
            for (var i = 0; i < count; i++)
            {
                builder.Append(template[i].ToString());
                if (i < count - 1)
                {
                    builder.Append(Divisor);
                }
            }
            return builder.ToString();
        }

        protected override void AttachData()
        {
            _items = new List<IOfferItem>();
            var itemList = Data.items;
            if (itemList != null)
            {
                foreach (var item in itemList)
                {
                    // Each item message is mapped by the factory and added in order, including a
                    // null result for a message with no known payload.
                    _items.Add(OfferItemFactory.CreateOfferItem(item));
                }
            }
            var prices = PriceFactory.CreatePrices(this, Data.price);
            if (prices != null)
            {
                _realPrice = prices.Actual;
                _fakePrice = prices.Fake;
                _purchaseModel = prices.PurchaseModel;
                _discount = prices.Discount;
                if (_purchaseModel == OfferPurchaseModel.ByReal && _realPrice != null)
                {
                    // Under the real-money model the real price is read as a Real to take the SKU
                    // of its store product.
                    var real = _realPrice as Real;
                    _sku = real.Sku;
                }
            }
            _template = Serialize(Data.template);
        }

        protected override void DetachData()
        {
            // Every derived field is reset, including the sticky invalidation flag, without
            // raising StateChanged.
            _state = OfferState.Invalidated;
            _purchaseModel = OfferPurchaseModel.Undefined;
            _items = null;
            _realPrice = null;
            _fakePrice = null;
            _template = null;
            _invalidated = false;
            _sku = null;
            _discount = 0;
        }

        public virtual float ComputeDiscount(float price, float prevPrice)
        {
            if (prevPrice <= price)
            {
                return 0;
            }
            var discount = (double)(prevPrice - price) / prevPrice;
            return RoundDiscount(discount);
        }

        protected static float RoundDiscount(double discount)
        {
            // Rounds to a multiple of 0.05 with a floor of 0.05: 0.37 / 5 = 0.074 rounds to 0.07,
            // and times 5 gives 0.35, while 0.01 gives 0.002, which rounds to 0, is lifted to 0.01
            // and so yields 0.05.
            return (float)Math.Max(Math.Round(discount / RoundFactor, 2, MidpointRounding.AwayFromZero), 0.01) * RoundFactor;
        }
    }
}
