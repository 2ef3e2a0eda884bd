// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that knows the products added to the builder and answers
// unpaid: a purchase is declined unless StandInStore.MarkPaid marked that product paid. Calls back at once;
// every product is a non-consumable that keeps its receipt once bought.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    // Store-specific ids of one product, by store name.
    public class IDs
    {
        internal readonly Dictionary<string, string> ByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
            {
                ByStore[store] = id;
            }
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> List = new List<Product>();

        public Product[] all
        {
            get { return List.ToArray(); }
        }

        public Product WithID(string id)
        {
            return List.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        // The Play Store id is the store-specific one here (the device is an Android one), else the product id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            storeIDs.ByStore.TryGetValue(GooglePlay.Name, out string playId);
            Products.Add(new ProductDefinition { id = id, storeSpecificId = playId ?? id });
            return this;
        }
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
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public static class UnityPurchasing
    {
        // Initialization completes at once: OnInitialized with every product added to the builder, or
        // OnInitializeFailed(NoProductsAvailable) when none was.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.Products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var store = new StandInStore(listener);
            foreach (var definition in builder.Products)
            {
                var metadata = new ProductMetadata { localizedPriceString = "$0.01" };
                store.products.List.Add(new Product { definition = definition, metadata = metadata, availableToPurchase = true });
            }
            listener.OnInitialized(store, store);
        }
    }

    // The store itself (controller and extensions). Products marked paid are bought once each by the next purchase.
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static readonly HashSet<string> Paid = new HashSet<string>();
        readonly IStoreListener _listener;

        internal StandInStore(IStoreListener listener)
        {
            _listener = listener;
        }

        public ProductCollection products { get; } = new ProductCollection();

        // Stand-in only (tests): the next purchase of this product is paid.
        public static void MarkPaid(string productId)
        {
            Paid.Add(productId);
        }

        public void InitiatePurchase(Product product)
        {
            if (!Paid.Remove(product.definition.id))
            {
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.hasReceipt = true;
            _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public T GetExtension<T>()
        {
            return (T)(object)this;
        }

        // Nothing was bought through an App Store account here, so there is nothing to restore.
        public void RestoreTransactions(Action<bool> callback)
        {
            callback(true);
        }
    }
}
