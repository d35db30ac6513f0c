/*
 * Records a store purchase in the PURCHASE domain, keeping product, currency, price and
 * transaction details as read-only properties set once by the constructor.
 */
using System.Collections.Generic;

namespace Framework.Analytics.Events
{
    public class PurchaseEvent : BaseEvent
    {
        public string ProductType { get; }
        public string ProductId { get; }
        public string CurrencyCode { get; }
        public string PriceLocalized { get; }
        public int PriceInUsdCents { get; }
        public string TransactionId { get; }
        public int Quantity { get; }

        public PurchaseEvent(string productType, string productId, string currencyCode, string transactionId,
            int priceInUsdCents, string priceLocalized, int quantity) :
            base(Domain.PURCHASE, "purchase")
        {
            ProductType = productType;
            ProductId = productId;
            CurrencyCode = currencyCode;
            TransactionId = transactionId;
            PriceLocalized = priceLocalized;
            PriceInUsdCents = priceInUsdCents;
            Quantity = quantity;
        }

        /// <summary>
        /// Ignores any SetKeyMetric value and reports the USD price in dollars under "price_usd":
        /// 499 cents gives 4.99m and then 4.99f, while zero cents gives 0.
        /// </summary>
        public override KeyValuePair<string, float> GetKeyMetric()
        {
            decimal priceInDollars = PriceInUsdCents != 0 ? (PriceInUsdCents / (decimal) 100) : 0;
            return new KeyValuePair<string, float>("price_usd", (float) (priceInDollars));
        }
    }
}
