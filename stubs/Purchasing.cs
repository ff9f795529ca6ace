// Stand-in for Unity IAP (namespace UnityEngine.Purchasing), the store that MyIAPManager uses. It
// lists the products it is given, each with a localized price string as the editor's test store
// does, and declines every purchase (unpaid). Only a test's own call, setting StandInStore.paid,
// makes it complete one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {

    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IExtensionProvider { }

    public interface IStoreController {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ProductDefinition {
        public string id;
    }

    public class ProductMetadata {
        public string localizedPriceString;
    }

    public class Product {
        public ProductDefinition definition;
        public ProductMetadata metadata;
    }

    public class ProductCollection {
        internal Dictionary<string, Product> all = new Dictionary<string, Product>();
        /// <summary>
        /// An unknown id throws here, where Unity IAP returns null.
        /// </summary>
        public Product WithID(string id) => all[id];
    }

    public class PurchaseEventArgs {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder {
        internal ProductCollection products = new ProductCollection();

        /// <summary>
        /// The module argument is ignored.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type) {
            products.all[id] = new Product {
                definition = new ProductDefinition { id = id },
                metadata = new ProductMetadata { localizedPriceString = "$0.01" }
            };
            return this;
        }
    }

    public static class UnityPurchasing {
        /// <summary>
        /// Calls OnInitialized at once with null extensions, where Unity IAP initializes
        /// asynchronously and passes an extension provider.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) =>
            listener.OnInitialized(new StandInStore { listener = listener, products = builder.products }, null);
    }

    public class StandInStore : IStoreController {
        /// <summary>Set only by a test's own call: the next purchases are paid.</summary>
        public static bool paid;
        internal IStoreListener listener;
        public ProductCollection products { get; internal set; }

        public void InitiatePurchase(string productId) {
            Product product = products.WithID(productId);
            if (paid) {
                Console.WriteLine("store: " + productId + " paid");
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
            else {
                Console.WriteLine("store: " + productId + " declined");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
