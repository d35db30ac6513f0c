/*
 * Serializable store item: id, product type, description, integer price in USD pennies, localized
 * price text, flags, and RewardModel entries.
 */
using System;

namespace Framework.Common.Data
{
    [Serializable]
    public class Sku
    {
        public enum ProductTypes
        {
            Consumable = 0,
            NonConsumable = 1,
            Subscription = 2
        }

        public string Id;
        public ProductTypes ProductType;
        public string Description;
        public int PriceInUSDPennies;
        public string LocalizedPrice;
        public bool AlreadyPurchased;
        public bool Disabled;
        public RewardModel[] Rewards;
    }
}
