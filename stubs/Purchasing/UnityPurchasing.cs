// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid. Initialize reports
// the products, then (as a store restores at start) a ProcessPurchase for each one this user owns;
// a purchase is declined. The user owns nothing unless a test's own call to StoreStandIn.Own says so.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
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

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; private set; }
        /// <summary>
        /// availableToPurchase is always true in this stub, unlike Unity IAP, where it comes from
        /// the store's product data and is false for a product the store does not offer.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
    }

    public class ProductCollection
    {
        internal readonly List<Product> m_Products = new List<Product>();

        public Product WithID(string id) { return m_Products.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener);
            foreach (ProductDefinition d in builder.m_Products)
                store.products.m_Products.Add(new Product(d));
            // OnInitialized runs here at once, inside the Initialize call, and OnInitializeFailed
            // is never called. Unity IAP instead answers later, once the store has replied.
            listener.OnInitialized(store, store);
            store.Restore();
        }
    }

    /// <summary>For tests only: not part of Unity IAP. No start, setting or file reaches it.</summary>
    public static class StoreStandIn
    {
        internal static readonly HashSet<string> s_Owned = new HashSet<string>();

        /// <summary>The user owns (or has just bought) the product.</summary>
        public static void Own(string productId) { s_Owned.Add(productId); }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener m_Listener;

        public Store(IStoreListener listener) { m_Listener = listener; }

        public ProductCollection products { get; } = new ProductCollection();

        public void InitiatePurchase(Product product)
        {
            if (StoreStandIn.s_Owned.Contains(product.definition.id))
                m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
            else
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        public void Restore()
        {
            foreach (Product p in products.m_Products)
                if (StoreStandIn.s_Owned.Contains(p.definition.id))
                    m_Listener.ProcessPurchase(new PurchaseEventArgs(p));
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        public void RestoreTransactions(Action<bool> callback)
        {
            Restore();
            callback(true);
        }
    }
}
