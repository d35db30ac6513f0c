/*
 * Publishes PurchasesModel fields to bindings under string names; with no model, the
 * null-conditional reads publish null. Once the service is ready, it registers actions that
 * forward RestoreTransactions, BuySku and BuySkuId to IPurchasesService.
 */
using Framework.Common.Data;
using Framework.Mvvm;

namespace Framework.Purchases
{
    public class PurchasesVM : ViewModelService<PurchasesModel, IPurchasesService>
    {
        protected override void SetObservables()
        {
            SetList("Skus", M?.Skus);
            
            Set("Initialization"      , M?.Initialization);
            Set("LastPurchaseSuccessSkuId", M?.LastPurchaseSuccessSkuId);
            Set("LastPurchaseFailedSkuId", M?.LastPurchaseFailedSkuId);
            
            // These booleans are true only inside the service's RaiseChange call, so each trigger
            // fires once per event.
            SetTrigger("PurchaseFail"  , M?.PurchaseFail_Trigger);
            SetTrigger("PurchaseSuccess"    , M?.PurchaseSuccess_Trigger);
            SetTrigger("RestoreComplete"    , M?.RestoreComplete_Trigger);
        }

        protected override void OnServiceInitialized()
        {
            // The actions are registered only after the service is initialized, so S is available
            // when they run.
            SetAction("RestoreTransactions", () => { S.RestoreTransactions(); });
            SetAction<Common.Data.Sku>("BuySku", sku => { S.BuySku(sku); });
            SetAction<string>("BuySkuId", id => { S.BuySkuId(id); });
        }
    }
}
