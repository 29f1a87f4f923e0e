// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: the store initialises and
// lists the products, and answers every purchase unpaid (OnPurchaseFailed). Nothing here approves
// a purchase; only a test's own call to UnityPurchasing.ApprovePurchaseForTest does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        public PurchaseEventArgs(Product product) { purchasedProduct = product; }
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

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static IStoreListener listener;
        static Store store;

        class Store : IStoreController, IExtensionProvider
        {
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                Debug.Log("Store stand-in: purchase of '" + product.definition.id + "' answered unpaid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            /// <summary>
            /// Every extension, IAppleExtensions included, comes back null here, where Unity IAP
            /// returns the running store's extension.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension { return default(T); }
        }

        public static void Initialize(IStoreListener storeListener, ConfigurationBuilder builder)
        {
            listener = storeListener;
            store = new Store();
            foreach (var definition in builder.products) store.products.all.Add(new Product { definition = definition });
            Debug.Log("Store stand-in: initialised with " + builder.products.Count + " product(s)");
            // OnInitialized runs at once, before Initialize returns, and this stub never reports a
            // failed initialisation. Unity IAP answers later, once the store has responded.
            listener.OnInitialized(store, store);
        }

        /// <summary>For tests only: the store approves a purchase of the product, as a paid one would be.</summary>
        public static PurchaseProcessingResult ApprovePurchaseForTest(string productId)
        {
            return listener.ProcessPurchase(new PurchaseEventArgs(store.products.WithID(productId)));
        }
    }
}
