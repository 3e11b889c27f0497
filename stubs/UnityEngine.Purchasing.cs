// Stand-in for Unity IAP (namespace UnityEngine.Purchasing). The store initialises with the
// products the configuration asks for, without prices (empty price string, price 0, no currency).
// No payment can be made here: every purchase fails as unpaid (PaymentDeclined) and restoring
// fails, unless a test itself sets StandInStore.Paid. The store answers on the engine's frame
// (UnityEngine.Engine.Tick), as a real store answers later, never inside the caller's call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The stand-in's payment switch. False (the default): nothing can be paid for. Only a test
    /// sets it to true, to let purchases and restoring go through; the game and the host never do.
    /// </summary>
    public static class StandInStore
    {
        public static bool Paid;

        internal static void NextFrame(Action action)
        {
            Action handler = null;
            handler = () => { Engine.Tick -= handler; action(); };
            Engine.Tick += handler;
        }
    }

    public enum ProductType
    {
        Consumable,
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

    /// <summary>The stand-in store never fails to initialise, so no reason is ever given.</summary>
    public enum InitializationFailureReason
    {
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// <summary>Store-specific ids of one product: product id per store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, string store) { byStore[store] = id; }

        internal string For(string store, string fallback)
        {
            string id;
            return byStore.TryGetValue(store, out id) ? id : fallback;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class StandardPurchasingModule
    {
        static StandardPurchasingModule instance;

        /// <summary>The store this device buys from.</summary>
        internal string StoreName { get { return GooglePlay.Name; } }

        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance()
        {
            return instance ?? (instance = new StandardPurchasingModule());
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly StandardPurchasingModule Module;
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        ConfigurationBuilder(StandardPurchasingModule module) { Module = module; }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder(module);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeSpecificId = storeIDs == null ? id : storeIDs.For(Module.StoreName, id);
            Products.RemoveAll(p => p.id == id);
            Products.Add(new ProductDefinition(id, storeSpecificId, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        internal ProductType Type { get; }

        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            Type = type;
        }
    }

    /// <summary>What the store says of a product. The stand-in store knows no titles or prices.</summary>
    public class ProductMetadata
    {
        public string localizedTitle { get { return ""; } }
        public string localizedPriceString { get { return ""; } }
        public decimal localizedPrice { get { return 0m; } }
        public string isoCurrencyCode { get { return ""; } }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get { return true; } }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }
    }

    public class ProductCollection
    {
        readonly List<Product> all = new List<Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (var d in definitions) all.Add(new Product(d));
        }

        internal IEnumerable<Product> All { get { return all; } }

        /// <summary>The product with this id (or store-specific id); null when the store has none.</summary>
        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id) ?? all.Find(p => p.definition.storeSpecificId == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, new ProductCollection(builder.Products));
            StandInStore.NextFrame(() => listener.OnInitialized(store, store));
        }
    }

    /// <summary>The store behind one initialisation: its controller and its extensions.</summary>
    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        /// <summary>Non-consumables paid for through this store; restoring hands them back.</summary>
        readonly List<Product> owned = new List<Product>();

        public ProductCollection products { get; }

        internal Store(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public void InitiatePurchase(Product product)
        {
            bool paid = StandInStore.Paid;
            StandInStore.NextFrame(() =>
            {
                if (!paid)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                if (product.definition.Type == ProductType.NonConsumable && !owned.Contains(product))
                    owned.Add(product);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            bool paid = StandInStore.Paid;
            StandInStore.NextFrame(() =>
            {
                if (paid)
                {
                    foreach (var product in owned.ToArray())
                        listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                callback?.Invoke(paid);
            });
        }
    }
}
