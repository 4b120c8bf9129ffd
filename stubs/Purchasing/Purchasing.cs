// Stand-in for Unity IAP, not the store: only what Purchaser.cs calls. It initialises at once with the
// configured products, none of them with a receipt, and answers every purchase unpaid. Only
// UnityPurchasing.Deliver, called by a test itself, gives a product its receipt and hands the purchase
// to ProcessPurchase.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        /// <summary>
        /// The modules passed in are ignored here; in Unity IAP they choose the store behind the
        /// purchases.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id, type = type }, availableToPurchase = true });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal List<Product> all;
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        static IStoreListener listener;
        static Store store;

        public static void Initialize(IStoreListener storeListener, ConfigurationBuilder builder)
        {
            listener = storeListener;
            store = new Store { products = new ProductCollection { all = builder.products } };
            // OnInitialized is called at once, before Initialize returns. Unity IAP reports
            // initialisation later, once the store has answered.
            listener.OnInitialized(store, store);
        }

        /// <summary>For a test's own call only: the store delivers a paid purchase of the product.</summary>
        public static PurchaseProcessingResult Deliver(string productId)
        {
            Product product = store.products.WithID(productId);
            product.hasReceipt = true;
            return listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); }

            public T GetExtension<T>() where T : IStoreExtension => (T)(IStoreExtension)this;

            // The request went through; there is nothing to restore.
            public void RestoreTransactions(Action<bool> callback) { callback(true); }
        }
    }
}
