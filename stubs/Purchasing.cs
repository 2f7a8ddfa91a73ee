// Stand-in for the app store behind Unity IAP: no price list, and purchases go unpaid unless a test turns paying on; written from how the game's scripts use it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        // A repeated id keeps its first entry.
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!definitions.Exists(d => d.id == id)) definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }

        internal ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        // The store has no price list, so the price is always "".
        public ProductMetadata metadata { get; private set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt { get { return receipt != null; } }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata("");
        }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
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
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        // Answers OnInitialized on a later frame.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController store = new StoreController(listener, builder.definitions);
            StoreStandIn.Later(() => listener.OnInitialized(store, store));
        }
    }

    /// <summary>
    /// The test's switch on the stand-in store; nothing in the game calls it. Purchases go unpaid
    /// (PaymentDeclined) until a test calls PayPurchases(true).
    /// </summary>
    public static class StoreStandIn
    {
        internal static bool pay;
        // Non-consumables the store was paid for, in purchase order; RestoreTransactions replays them.
        internal static readonly List<string> paidNonConsumables = new List<string>();
        internal static int transactions;

        public static void PayPurchases(bool pay)
        {
            StoreStandIn.pay = pay;
        }

        internal static void ResetForHost()
        {
            pay = false;
            paidNonConsumables.Clear();
            transactions = 0;
        }

        // Every answer comes after a moment, as a store's sheet does, never inside the call.
        internal static void Later(Action action)
        {
            Host.NextFrame(action, 0.5f);
        }
    }

    internal class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        internal StoreController(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            products = new ProductCollection();
            foreach (ProductDefinition definition in definitions)
            {
                Product product = new Product(definition);
                if (StoreStandIn.paidNonConsumables.Contains(definition.id)) GiveReceipt(product);
                products.all.Add(product);
            }
        }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            StoreStandIn.Later(() =>
            {
                if (product == null)
                {
                    listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable);
                }
                else if (!StoreStandIn.pay)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
                else
                {
                    GiveReceipt(product);
                    if (product.definition.type == ProductType.NonConsumable && !StoreStandIn.paidNonConsumables.Contains(productId))
                    {
                        StoreStandIn.paidNonConsumables.Add(productId);
                    }
                    // Whatever ProcessPurchase returns is ignored in this stub, whereas Unity IAP
                    // keeps a purchase answered with Pending open and delivers it again until it
                    // is confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            });
        }

        public T GetExtension<T>()
        {
            return this is T extension ? extension : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            StoreStandIn.Later(() =>
            {
                foreach (string id in StoreStandIn.paidNonConsumables.ToArray())
                {
                    Product product = products.WithID(id);
                    if (product == null) continue;
                    if (!product.hasReceipt) GiveReceipt(product);
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                // The callback always gets true in this stub, while Unity IAP passes false when
                // restoring fails.
                callback?.Invoke(true);
            });
        }

        private static void GiveReceipt(Product product)
        {
            StoreStandIn.transactions++;
            product.transactionID = "standin-" + StoreStandIn.transactions;
            // Receipts here are built from a running counter and carry no store signature, unlike
            // the signed store receipts Unity IAP hands out.
            product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
        }
    }
}
