// Stand-in for Unity IAP (UnityEngine.Purchasing). Initialization succeeds on the next frame with the configured products,
// but the store is unpaid: it declines every purchase (OnPurchaseFailed with PurchasingUnavailable), nothing is charged.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined,
        DuplicateTransaction, Unknown
    }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();
        private StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() => _instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
        private ConfigurationBuilder() { }

        /// <summary>
        /// The modules are ignored here; Unity uses them to pick the store it talks to.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.RemoveAll(p => p.id == id);
            Products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    // The stand-in store knows no prices: empty strings and zero.
    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = "";
        public string localizedTitle { get; internal set; } = "";
        public string localizedDescription { get; internal set; } = "";
        public string isoCurrencyCode { get; internal set; } = "";
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Every product is purchasable here; Unity takes this from the store's product data.
        /// </summary>
        public bool availableToPurchase => true;
        /// <summary>
        /// No receipt or transaction ID is ever held here, whereas Unity fills them in for
        /// purchased products.
        /// </summary>
        public string receipt => null;
        public string transactionID => null;
        public bool hasReceipt => false;
    }

    public class ProductCollection
    {
        private readonly Product[] _products;
        internal ProductCollection(Product[] products) { _products = products; }

        public Product[] all => _products;
        public Product WithID(string id) => _products.FirstOrDefault(p => p.definition.id == id);
        public Product WithStoreSpecificID(string id) => _products.FirstOrDefault(p => p.definition.storeSpecificId == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Initialization always succeeds here, even with no products configured, whereas Unity
            // reports NoProductsAvailable through OnInitializeFailed when none can be bought.
            var controller = new StoreController(listener, builder.Products.Select(d => new Product(d)).ToArray());
            NextFrame.Run(() => listener.OnInitialized(controller, new ExtensionProvider()));
        }

        private sealed class ExtensionProvider : IExtensionProvider { }

        private sealed class StoreController : IStoreController
        {
            private readonly IStoreListener _listener;
            public StoreController(IStoreListener listener, Product[] products)
            {
                _listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                if (product == null) return;
                NextFrame.Run(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));
            }
            public void InitiatePurchase(string productId)
                => InitiatePurchase(products.WithID(productId) ?? new Product(new ProductDefinition(productId, productId, ProductType.Consumable)));
            /// <summary>
            /// Does nothing here; Unity finishes the pending transaction with the store.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) { }
        }

        // Calls back on the next frame, as the store answers asynchronously.
        private sealed class NextFrame : AsyncOperation
        {
            private readonly Action _action;
            private NextFrame(Action action) { _action = action; }
            public static void Run(Action action) => new NextFrame(action);
            protected internal override void Poll()
            {
                Complete();
                _action();
            }
        }
    }
}
