/*
 * Observable state published by PurchasesService: the SKUs, the store initialization status, and
 * the last succeeded or failed SKU ids. Each trigger flag is true only during a single RaiseChange
 * call.
 */
using System.Collections.Generic;
using Framework.Common.Mvvm;

namespace Framework.Purchases
{
    public class PurchasesModel : ObservableModel
    {
        public List<Common.Data.Sku> Skus;
        
        public InitializationStatuses Initialization;

        // Trigger
        public bool RestoreComplete_Trigger { get; internal set; }

        
        // Added promotional SKU
        public string InterceptedPromotedIAPSkuId;
        
        // Trigger
        public bool PurchaseSuccess_Trigger { get; internal set; }
        /// <summary>
        /// Set before the success trigger fires, so listeners can read it when they react.
        /// </summary>
        public string LastPurchaseSuccessSkuId;

        // Trigger
        public bool PurchaseFail_Trigger { get; internal set; }
        public string LastPurchaseFailedSkuId;


        /// <summary>
        /// Stays at None until the store reports success or failure.
        /// </summary>
        public enum InitializationStatuses
        {
            None,
            Initialized,
            Failed
        }
    }
}
