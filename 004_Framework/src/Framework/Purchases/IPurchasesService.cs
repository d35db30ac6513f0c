using System.Collections.Generic;

namespace Framework.Purchases
{
    /// <summary>
    /// Purchase entry points, with their state exposed through Model.
    /// </summary>
    public interface IPurchasesService
    {
        PurchasesModel Model { get; }

        void Initialize(List<Common.Data.Sku> skus);
        void SetValidation(string endPoint, Dictionary<string, string> parameters);
        void RestoreTransactions();
        void BuySku(Common.Data.Sku sku);
        void BuySkuId(string skuId);
    }
}
