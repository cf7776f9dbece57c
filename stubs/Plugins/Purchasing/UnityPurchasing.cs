// Stand-in for Unity IAP (UnityEngine.Purchasing): a store whose products come from Resources/Purchasing/Catalog.json; every purchase fails unpaid unless a test sets FakeStore.PayForTests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined,
        DuplicateTransaction
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        void OnInitializeFailed(InitializationFailureReason error);
        /// <summary>
        /// Returns nothing here, whereas Unity IAP's listener returns a PurchaseProcessingResult
        /// telling the store whether the purchase is finished.
        /// </summary>
        void ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        // answers ProcessPurchase for every non-consumable paid before, then callback(true)
        void RestoreTransactions(Action<bool> callback);
    }

    public class Product
    {
        /// <summary>
        /// Unity IAP keeps the id under product.definition and the price string under
        /// product.metadata; here they sit on the product itself.
        /// </summary>
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
        public string localizedPriceString { get; internal set; }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }

        public Product WithID(string id) => all.FirstOrDefault(p => p.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public static class UnityPurchasing
    {
        // Reads the catalog and answers listener.OnInitialized (or OnInitializeFailed when it lists no product) at once
        public static void Initialize(IStoreListener listener)
        {
            // Unity IAP's Initialize also takes a ConfigurationBuilder; here the product list
            // comes only from the catalog file.
            var asset = Resources.Load<TextAsset>("Purchasing/Catalog");
            var items = asset == null ? null : JsonConvert.DeserializeObject<CatalogFile>(asset.text).products;
            if (items == null || items.Length == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            // Prices are always dollars with two decimals, e.g. 0.5 gives "$0.50", instead of the
            // store's own localized strings.
            var products = items.Select(i => new Product
            {
                id = i.id,
                type = i.type,
                localizedPriceString = "$" + i.price.ToString("0.00", CultureInfo.InvariantCulture),
                hasReceipt = i.type == ProductType.NonConsumable && FakeStore.PaidPurchases.Contains(i.id),
            }).ToArray();
            listener.OnInitialized(new FakeStore(listener, new ProductCollection { all = products }));
        }

        private class CatalogFile
        {
            public CatalogItem[] products;
        }

        private class CatalogItem
        {
            public string id;
            public ProductType type;
            public decimal price;
        }
    }

    public class FakeStore : IStoreController
    {
        // test hooks: a test's own call sets PayForTests to let purchases be paid; the ids asked and the ids paid are kept
        public static bool PayForTests { get; set; }
        public static readonly List<string> PurchaseRequests = new List<string>();
        public static readonly List<string> PaidPurchases = new List<string>();

        private readonly IStoreListener _listener;

        internal FakeStore(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        internal static void Reset()
        {
            PayForTests = false;
            PurchaseRequests.Clear();
            PaidPurchases.Clear();
        }

        public void InitiatePurchase(string productId)
        {
            PurchaseRequests.Add(productId);
            var product = products.WithID(productId);
            if (product == null)
                _listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
            else if (!PayForTests)
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            else if (product.type == ProductType.NonConsumable && product.hasReceipt)
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
            else
            {
                PaidPurchases.Add(productId);
                product.hasReceipt = product.type == ProductType.NonConsumable;
                _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (var product in products.all.Where(p => p.type == ProductType.NonConsumable && PaidPurchases.Contains(p.id)))
            {
                product.hasReceipt = true;
                _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
            callback?.Invoke(true);
        }
    }
}
