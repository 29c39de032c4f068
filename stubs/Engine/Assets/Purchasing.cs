// Stands in for Unity IAP (UnityEngine.Purchasing). The store initialises with the products asked for and
// answers UNPAID: every purchase fails with PaymentDeclined, except the next purchase of a product that a
// test itself marked with StandardPurchasingModule.MarkNextPurchasePaid(productId). Answers come on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// StandInStore plays every part of the store: UnityPurchasing.Initialize builds it from the
    /// builder's products and then reports failure for an empty list or success otherwise. Every
    /// listener callback goes through StandInRunner.Post, so no callback runs inside the call that
    /// caused it. InitiatePurchase allows one purchase in flight: a second call meanwhile gets
    /// ExistingPurchasePending, and a product not taken from this store gets ProductUnavailable.
    /// The paid mark is taken when the purchase starts, and a paid purchase gets a fresh
    /// transactionID and receipt before ProcessPurchase runs.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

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
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IPurchasingModule { }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString; }
        public string localizedPriceString { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; internal set; } = true;
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> m_Products;
        internal ProductCollection(List<Product> products) { m_Products = products; }

        public Product WithID(string id)
        {
            foreach (Product p in m_Products)
                if (p.definition.id == id) return p;
            foreach (Product p in m_Products)
                if (p.definition.storeSpecificId == id) return p;
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    // Store-specific product ids: store name -> id.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_Dic = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string s in stores) m_Dic[s] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_Dic.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule s_Instance;
        static string s_PaidNext;

        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance()
        {
            if (s_Instance == null) s_Instance = new StandardPurchasingModule();
            return s_Instance;
        }

        // Test hook, the only way a purchase succeeds: the next purchase of this product id is paid.
        public static void MarkNextPurchasePaid(string productId) { s_PaidNext = productId; }

        internal static bool TakePaidMark(string productId)
        {
            if (productId == null || s_PaidNext != productId) return false;
            s_PaidNext = null;
            return true;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // Both module arguments are ignored, unlike Unity, where the purchasing modules decide
            // which store is used.
            return new ConfigurationBuilder();
        }

        // The stand-in store is neither Apple's nor Google's, so the store-specific id is the product id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            m_Products.RemoveAll(p => p.id == id);
            m_Products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.m_Products);
            StandInRunner.Post(() =>
            {
                if (builder.m_Products.Count == 0)
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else
                    listener.OnInitialized(store, store);
            });
        }
    }

    // The stand-in store: controller and extension provider in one.
    internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener m_Listener;
        readonly ProductCollection m_Products;
        Product m_Purchasing;

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            m_Listener = listener;
            List<Product> list = new List<Product>();
            // No price list exists; each product carries the placeholder price Unity's fake store shows.
            foreach (ProductDefinition d in definitions) list.Add(new Product(d, new ProductMetadata("$0.01")));
            m_Products = new ProductCollection(list);
        }

        public ProductCollection products { get { return m_Products; } }

        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                Debug.Log("Trying to purchase null Product");
                return;
            }
            if (m_Purchasing != null)
            {
                StandInRunner.Post(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            if (!product.availableToPurchase || m_Products.WithID(product.definition.id) != product)
            {
                StandInRunner.Post(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            m_Purchasing = product;
            bool paid = StandardPurchasingModule.TakePaidMark(product.definition.id);
            StandInRunner.Post(() =>
            {
                m_Purchasing = null;
                if (!paid)
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = Guid.NewGuid().ToString("N");
                product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
                // The PurchaseProcessingResult returned here is dropped. In Unity, Pending keeps
                // the transaction open until ConfirmPendingPurchase, but here it ends either way.
                m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        // A pending transaction is kept by no one here (nothing is re-delivered later), so confirming ends it.
        public void ConfirmPendingPurchase(Product product) { }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ext ? ext : default(T);
        }

        // Nothing was bought earlier in the stand-in, so a restore finds nothing and reports success.
        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null) StandInRunner.Post(() => callback(true));
        }
    }
}
