// Stand-in for Unity IAP: the store initialises with the products asked for; a purchase fails as a cancelled one unless test code sets Billing.Paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static class Billing
    {
        public static bool Paid;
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
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
    }

    public enum InitializationFailureReason
    {
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        UserCancelled
    }

    public enum ProductType
    {
        Consumable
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
        internal readonly List<Product> Products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new Product(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Calls OnInitialized at once and with null extensions, whereas Unity IAP initialises
            // asynchronously and passes a non-null IExtensionProvider.
            listener.OnInitialized(new Store(listener, new ProductCollection(builder.Products)), null);
        }
    }

    internal class Store : IStoreController
    {
        private readonly IStoreListener _listener;

        public Store(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            if (!Billing.Paid || product == null)
            {
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                return;
            }
            product.transactionID = Guid.NewGuid().ToString();
            // The receipt is just the transaction ID, whereas Unity IAP gives a JSON receipt
            // holding the store, the transaction ID and a payload.
            product.receipt = product.transactionID;
            // The ProcessPurchase result is ignored, so no purchase is ever left pending as Unity
            // IAP allows.
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> _all;

        public ProductCollection(List<Product> all)
        {
            _all = all;
        }

        public Product WithID(string id)
        {
            return _all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class Product
    {
        public Product(string id)
        {
            definition = new ProductDefinition { id = id, storeSpecificId = id };
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductDefinition
    {
        public string id { get; set; }
        public string storeSpecificId { get; set; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Price metadata stays empty and zero here, unlike Unity IAP, which fills it from the
        /// store.
        /// </summary>
        public string localizedPriceString { get; } = string.Empty;
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; } = string.Empty;
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }
}
