/*
 * Wraps Unity IAP. Initialize marks remembered non-consumables as owned, registers every enabled
 * SKU and starts UnityPurchasing, with this service as the store listener. Store callbacks fill in
 * localized prices and report initialization, success or failure through PurchasesModel triggers.
 * A purchase is accepted at once, or, when SetValidation gave an endpoint, its receipt is sent to
 * a remote caller and it is accepted on that answer. A separate "purchase_" preference flag, set
 * only by BuySkuId, lets analytics log a purchase once per buy request.
 */
using System;
using System.Collections.Generic;
using Framework.Analytics;
using Framework.Analytics.Events;
using Framework.Common;
using Framework.Data;
using Framework.Mvvm;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Framework.Purchases
{
    public class PurchasesService : IPurchasesService, IModelService<PurchasesModel>, IStoreListener
    {
        /// <summary>
        /// A SKU whose type is missing from this map makes the lookup in Initialize throw.
        /// </summary>
        private Dictionary<Common.Data.Sku.ProductTypes, ProductType> _productTypeMap;
        private IStoreController                                      _storeController;
        private IExtensionProvider                                    _storeExtensionProvider;
        private Dictionary<string, string>                            _validationParameters;
        private string                                                _validationEndpoint;

        /// <summary>
        /// Both fields are set together in OnInitialized, so this becomes true only after the store
        /// has initialized.
        /// </summary>
        public bool IsInitialized => _storeController != null && _storeExtensionProvider != null;


        public PurchasesModel Model { get; }


        public PurchasesService()
        {
            _productTypeMap = new Dictionary<Common.Data.Sku.ProductTypes, ProductType>
            {
                {Common.Data.Sku.ProductTypes.Consumable, UnityEngine.Purchasing.ProductType.Consumable},
                {Common.Data.Sku.ProductTypes.NonConsumable, UnityEngine.Purchasing.ProductType.NonConsumable},
                {Common.Data.Sku.ProductTypes.Subscription, UnityEngine.Purchasing.ProductType.Subscription},
            };
            Model = new PurchasesModel();
        }


        public void Initialize(List<Common.Data.Sku> skus)
        {
            // Stored before the store starts, because OnInitialized and ProcessPurchase search
            // this list.
            Model.Skus = skus;

            foreach (var sku in skus)
            {
                if (sku.Disabled == false)
                {
                    // Ownership is kept under the bare SKU id, written by
                    // ProcessSuccessfulPurchase. This key is separate from the "purchase_"
                    // analytics flag.
                    if (sku.ProductType == Common.Data.Sku.ProductTypes.NonConsumable &&
                        PlayerPrefsProxy.GetInt(sku.Id, 0) == 1)
                    {
                        sku.AlreadyPurchased = true;
                    }
                }
            }

            // Raised before store initialization, so views can show owned items before prices
            // arrive.
            Model.RaiseChange();

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var sku in skus)
            {
                if (sku.Disabled == false)
                {
                    Debug.Log($"[Purchases] Product SKU added: {sku.Id}");
                    // Disabled SKUs are never registered, so the store never returns them as
                    // products.
                    builder.AddProduct(sku.Id, _productTypeMap[sku.ProductType]);
                }
            }

            // The result arrives later through OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }


        public void SetValidation(string endPoint, Dictionary<string, string> parameters)
        {
            _validationEndpoint = endPoint;
            // The dictionary is kept as given, and ProcessPurchase later writes the name, amount
            // and r entries into that same instance.
            _validationParameters = parameters;
        }


        //  IStoreListener

        public void OnInitialized(IStoreController  controller,
                                  IExtensionProvider extensions)
        {
            Debug.Log($"[Purchases] OnInitialized: PASS, Products found: {controller.products.all.Length}");
        
            // Each store product copies its localized price to the first SKU with a matching id;
            // products with no matching SKU are skipped.
            foreach (var product in controller.products.all)
            {
                for (int i = 0; i < Model.Skus.Count; i++)
                {
                    if (Model.Skus[i].Id == product.definition.id)
                    {
                        Model.Skus[i].LocalizedPrice = product.metadata.localizedPriceString;
                        Debug.Log(
                            $"[Purchases] Product => Id: {product.definition.id}, Type: {product.definition.type}, Available: {product.availableToPurchase}, LocalizedPrice: {product.metadata.localizedPriceString}");
                        break;
                    }
                }
            }

            // Assigned after the prices are filled, so IsInitialized stays false until the SKUs
            // carry their prices.
            _storeController = controller;
            _storeExtensionProvider = extensions;

            Model.Initialization = PurchasesModel.InitializationStatuses.Initialized;
            Model.RaiseChange();
        }

        private void SetPurchaseSkuFlag(string sku, int value)
        {
            // The "purchase_" prefix keeps this flag apart from the ownership key stored under the
            // bare id.
            PlayerPrefsProxy.SetInt($"purchase_{sku}", value);
        }

        private int GetPurchaseSkuFlag(string sku)
        {
            return PlayerPrefsProxy.GetInt($"purchase_{sku}", 0);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogWarning($"[Purchases] OnInitializeFailed, InitializationFailureReason:{error}");
            Model.Initialization = PurchasesModel.InitializationStatuses.Failed;
            Model.RaiseChange();
        }


        public void RestoreTransactions()
        {
            if (_storeExtensionProvider != null)
            {
                Debug.Log("[Purchases] Restoring Transactions...");

                // The result depends only on whether the extension provider has been set.
                RestoreTransactionsResult(true);
            }
            else
            {
                RestoreTransactionsResult(false);
            }
        }

        private void RestoreTransactionsResult(bool result)
        {
            Debug.Log($"[Purchases] Restore Transactions Result: {result}");
            
            var __ = result;

            // Trigger restore
            Model.RestoreComplete_Trigger = true;
            // The trigger goes true, is raised so listeners see it, and is reset, so a later
            // unrelated RaiseChange does not fire it again.
            Model.RaiseChange();
            Model.RestoreComplete_Trigger = false;
        }


        public void BuySku(Common.Data.Sku sku)
        {
            // A null SKU is ignored, with no failure reported.
            if (sku != null)
            {
                BuySkuId(sku.Id);
            }
        }


        public void BuySkuId(string skuId)
        {
            if (IsInitialized)
            {
                var product = _storeController.products.WithID(skuId);
                // The flag is set before the availability check; every failure path below goes
                // through PurchaseFail, which clears it again.
                SetPurchaseSkuFlag(skuId, 1);
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log($"[Purchases] Buy SKU: '{product.definition.id}'");
                    _storeController.InitiatePurchase(product);
                }
                else
                {
                    PurchaseFail(skuId, "Product not found or not available for purchase!");
                }
            }
            else
            {
                // Buying before OnInitialized, or after initialization failed, reports a failure
                // instead of throwing.
                PurchaseFail(skuId, "Service Not initialized!");
            }
        }


        public Common.Data.Sku GetSkuById(string id)
        {
            foreach (var sku in Model.Skus)
            {
                // Returns the first SKU with a matching id; null entries are skipped through the
                // null-conditional access.
                if (sku?.Id == id)
                {
                    return sku;
                }
            }

            return null;
        }


        /// <summary>
        /// Matches the purchased product to a SKU by id. Already-owned non-consumables are ignored,
        /// while consumables are always processed. The method returns Complete in every case,
        /// including no match or a pending remote validation.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            foreach (var sku in Model.Skus)
            {
                if (sku != null)
                {
                    if (args?.purchasedProduct?.definition?.id == sku.Id)
                    {
                        if (sku.AlreadyPurchased == false ||
                            sku.ProductType        == Common.Data.Sku.ProductTypes.Consumable)
                        {
                            // With no endpoint configured, the purchase is accepted without
                            // validation.
                            if (string.IsNullOrEmpty(_validationEndpoint))
                            {
                                ProcessSuccessfulPurchase(sku, args.purchasedProduct);
                            }
                            else
                            {
                                if (args.purchasedProduct == null)
                                {
                                    // Leaves the loop without processing, yet the method still
                                    // returns Complete.
                                    break;
                                }

                                // Created here when SetValidation supplied no parameters.
                                _validationParameters ??= new Dictionary<string, string>();
                                _validationParameters["name"] = args.purchasedProduct.definition.id;
                                // The amount sent is the SKU's price in USD pennies as text, for
                                // example 199 for a price of 1.99.
                                _validationParameters["amount"] = sku.PriceInUSDPennies.ToString();
                                _validationParameters["r"] = args.purchasedProduct.receipt;

                                // The lambda captures the sku and args, so the validation answer
                                // is applied to this purchase.
                                Locator.Get<IRemoteCaller>().Call<PurchaseValidationResultModel>(
                                    _validationEndpoint, _validationParameters,
                                    purchaseValidationResultModel =>
                                    {
                                        OnPurchaseValidated(purchaseValidationResultModel, sku,
                                            args.purchasedProduct);
                                    }, null, false);
                            }

                            // Stops after the first matching SKU, so duplicate ids are processed
                            // only once.
                            break;
                        }
                    }
                }
            }

            return PurchaseProcessingResult.Complete;
        }


        private void OnPurchaseValidated(PurchaseValidationResultModel purchaseValidationResultModel,
                                         Common.Data.Sku               sku,
                                         Product                       product)
        {
            // Only an isError value of exactly 1 fails the purchase; any other value counts as
            // validated.
            if (purchaseValidationResultModel.isError == 1)
            {
                // Purchase failed!
                PurchaseFail(product.definition.id, "Purchase failed!");
            }
            else
            {
                // Purchase is validated!
                ProcessSuccessfulPurchase(sku, product);
            }
        }

        public void ProcessSuccessfulPurchase(Common.Data.Sku sku, Product product)
        {
            // AlreadyPurchased is also set for consumables, but ProcessPurchase still accepts
            // further consumable purchases.
            sku.AlreadyPurchased = true;

            if (sku.ProductType != Common.Data.Sku.ProductTypes.Consumable)
            {
                // Subscriptions are remembered here too, but Initialize restores ownership only
                // for NonConsumable SKUs.
                PlayerPrefsProxy.SetInt(sku.Id, 1);
            }

            Debug.Log($"[Purchases] ProcessPurchase: PASS. Product: '{product.definition.id}', Receipt:" + product.receipt);

            // Recorded as the store's product id, which matches the SKU id because the SKUs were
            // registered under their ids.
            Model.LastPurchaseSuccessSkuId = product.definition.id;

            // Trigger success
            Model.PurchaseSuccess_Trigger = true;
            Model.RaiseChange();
            Model.PurchaseSuccess_Trigger = false;

            // Ecommerce analytics
            if (GetPurchaseSkuFlag(product.definition.id) == 1)
            {
                // The flag is cleared before logging, so each BuySkuId call produces at most one
                // analytics event. Purchases that arrive without the flag are not logged.
                SetPurchaseSkuFlag(product.definition.id, 0);
                Locator.Get<IAnalyticsService>().LogPurchase(new PurchaseEvent(sku.ProductType.ToString(), product.definition.id, product.metadata.isoCurrencyCode, product.transactionID, sku.PriceInUSDPennies, sku.LocalizedPrice, 1));
            }
        }


        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // The store's failure reason enum is passed on as its name.
            PurchaseFail(product.definition.id, failureReason.ToString());
        }


        private void PurchaseFail(string id, string reason)
        {
            Debug.LogWarning($"[Purchases] Fail: Id: '{id}', Reason: {reason}");

            // Clearing the flag stops a later success for this id from being logged unless it is
            // bought again through BuySkuId.
            SetPurchaseSkuFlag(id, 0);

            Model.LastPurchaseFailedSkuId = id;
            
            // Trigger fail
            Model.PurchaseFail_Trigger = true;
            Model.RaiseChange();
            Model.PurchaseFail_Trigger = false;
        }
    }
}
