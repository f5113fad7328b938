// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service here that answers as the store would with nothing paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }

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
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    /// <summary>What the store tells of a product; the stand-in store has no listing text, so all are empty.</summary>
    public class ProductMetadata
    {
        public string localizedPriceString { get; } = "";
        public string localizedTitle { get; } = "";
        public string localizedDescription { get; } = "";
    }

    /// <summary>A product as the store reports it: nothing is owned, so there is never a receipt.</summary>
    public class Product
    {
        /// <summary>Stand-in-only constructor (Unity's is internal).</summary>
        public Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase => true;
        public bool hasReceipt => receipt != null;
        public string receipt => null;
    }

    public class ProductCollection
    {
        private readonly Product[] products;
        internal ProductCollection(IEnumerable<Product> products) { this.products = products.ToArray(); }
        public Product[] all => (Product[])products.Clone();
        public Product WithID(string id) => Array.Find(products, p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        /// <summary>Stand-in-only constructor (Unity's is internal; the stand-in store never completes a purchase).</summary>
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    /// <summary>Store-specific ids of a product (kept; the stand-in store uses the general id).</summary>
    public class IDs
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string store in stores) ids[store] = id; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule instance;
        public static StandardPurchasingModule Instance() => instance ??= new StandardPurchasingModule();
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) => AddProduct(id, type, null);
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
        internal IEnumerable<ProductDefinition> Products => definitions;
    }

    /// <summary>Starts the stand-in store at once: with configured products it calls OnInitialized (nothing owned), with
    /// none OnInitializeFailed(NoProductsAvailable). Each InitiatePurchase of a known product ends in
    /// OnPurchaseFailed(PaymentDeclined); an unknown id only logs a warning.</summary>
    public static class UnityPurchasing
    {
        private sealed class Store : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener listener;
            public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }
            public ProductCollection products { get; }
            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null) Debug.LogWarning("Unable to purchase unknown product with id: " + productId);
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new ProductCollection(builder.Products.Select(d => new Product(d)));
            if (products.all.Length == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
            var store = new Store(listener, products);
            listener.OnInitialized(store, store);
        }
    }

    [Serializable]
    public class StoreID
    {
        public string store;
        public string id;
    }

    [Serializable]
    public class ProductCatalogItem
    {
        public string id;
        public ProductType type;
        [SerializeField] private List<StoreID> storeIDs = new List<StoreID>();
        public ICollection<StoreID> allStoreIDs => storeIDs;
    }

    /// <summary>The product catalog: LoadDefaultCatalog reads the text asset Resources/IAPProductCatalog (JSON with
    /// "products": [{"id", "type" (number), "storeIDs": [{"store", "id"}]}]), as Unity IAP does; without it the catalog is empty.</summary>
    [Serializable]
    public class ProductCatalog
    {
        [SerializeField] private List<ProductCatalogItem> products = new List<ProductCatalogItem>();
        public ICollection<ProductCatalogItem> allProducts => products;

        public static ProductCatalog LoadDefaultCatalog()
        {
            var asset = Resources.Load<TextAsset>("IAPProductCatalog");
            return asset == null || string.IsNullOrWhiteSpace(asset.text) ? new ProductCatalog() : JsonUtility.FromJson<ProductCatalog>(asset.text);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    /// <summary>Receipt validation: the stand-in store issues no receipts, so every receipt is refused.</summary>
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }
        public IPurchaseReceipt[] Validate(string unityIAPReceipt) => throw new IAPSecurityException("Receipt is not valid.");
    }

    /// <summary>The generated Google Play key holder: no key here (empty).</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data() => new byte[0];
    }

    /// <summary>The generated Apple root certificate holder: no certificate here (empty).</summary>
    public static class AppleTangle
    {
        public static byte[] Data() => new byte[0];
    }
}
