/*
 * Starts Unity IAP in Start with the id and product type of each entry in inAppsData, then takes
 * the store's answers through the IStoreListener methods. beginPurchase and RestorePurchases each
 * replace the one stored callback. Report passes every later success, failure or NOT_INITIALIZED
 * answer to that callback. waitingForStore is raised when a purchase really starts and cleared by
 * ProcessPurchase or OnPurchaseFailed. Amount and price lookups read inAppsData, and
 * getLocalizedPrice prefers the store's metadata once the store is initialized.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sets up the store with the inspector's products and reports every purchase, failure and
/// restore through the callback given last.
/// </summary>
public class InAppManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// SUCCESS comes only from ProcessPurchase, and NOT_INITIALIZED only from beginPurchase and
    /// RestorePurchases; the rest come from ToError, which gives UNKNOWN for any failure reason it
    /// does not list.
    /// </summary>
    public enum PURCHASE_ERROR
    {
        SUCCESS,
        NOT_INITIALIZED,
        PURCHASING_UNAVAILABLE,
        EXISTING_PURCHASE_PENDING,
        PRODUCT_UNAVAILABLE,
        SIGNATURE_INVALID,
        USER_CANCELLED,
        PAYMENT_DECLINED,
        DUPLICATE_TRANSACTION,
        UNKNOWN
    }

    /// <summary>
    /// receipt is the store's receipt on SUCCESS and "" otherwise; productID is "" for a refused
    /// restore or a failure whose product is null.
    /// </summary>
    public delegate void onPurchase(string productID, string receipt, PURCHASE_ERROR err);

    public List<InAppData> inAppsData = new List<InAppData>();

    /// <summary>
    /// Set only in OnInitialized, so after OnInitializeFailed it stays false and every purchase or
    /// restore reports NOT_INITIALIZED.
    /// </summary>
    public bool isInitialized;

    private IStoreController storeController;
    private IExtensionProvider storeExtensions;
    private onPurchase purchaseCallback;
    private bool waitingForStore;

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (InAppData data in inAppsData)
        {
            builder.AddProduct(data.id, data.m_productType);
        }
        // Initialization is asynchronous: the answer arrives later through OnInitialized or
        // OnInitializeFailed, and until then isInitialized is false.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("InAppManager:OnInitialized");
        storeController = controller;
        storeExtensions = extensions;
        isInitialized = true;
    }

    /// <summary>
    /// Only logs; nothing retries, so the store stays unusable for the rest of the session.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("InAppManager:OnInitializeFailed: " + error);
    }

    /// <summary>
    /// The callback is kept after the answer, so later restored products reach it too.
    /// </summary>
    public void beginPurchase(string productID, onPurchase callback)
    {
        // Stored before the check so that the NOT_INITIALIZED answer also reaches this callback
        // through Report.
        purchaseCallback = callback;
        if (!isInitialized)
        {
            Report(productID, "", PURCHASE_ERROR.NOT_INITIALIZED);
            return;
        }
        // Raised only when the request really goes to the store, not on the early return above.
        waitingForStore = true;
        storeController.InitiatePurchase(productID);
    }

    /// <summary>
    /// Each restored product comes back through ProcessPurchase with SUCCESS.
    /// </summary>
    public void RestorePurchases(onPurchase callback)
    {
        purchaseCallback = callback;
        if (!isInitialized)
        {
            Report("", "", PURCHASE_ERROR.NOT_INITIALIZED);
            return;
        }
        // Only the log sees the restore result; each restored product is reported through
        // ProcessPurchase.
        storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
        {
            Debug.Log("InAppManager:RestorePurchases: " + result);
        });
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Also cleared for restored products, which arrive without a beginPurchase.
        waitingForStore = false;
        Product product = e.purchasedProduct;
        Debug.Log("InAppManager:ProcessPurchase: " + product.definition.id);
        Report(product.definition.id, product.receipt, PURCHASE_ERROR.SUCCESS);
        // Complete tells the store that the purchase has been handled, so it is not delivered
        // again on a later launch.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        waitingForStore = false;
        // product may be null here, and then "" stands for the id.
        string productID = product != null ? product.definition.id : "";
        Debug.Log("InAppManager:OnPurchaseFailed: " + productID + " " + reason);
        Report(productID, "", ToError(reason));
    }

    /// <summary>
    /// True from beginPurchase until the store answers it.
    /// </summary>
    public bool isProcessPurchase()
    {
        return waitingForStore;
    }

    public InAppData getInAppData(string id)
    {
        foreach (InAppData data in inAppsData)
        {
            if (data.id == id)
            {
                return data;
            }
        }
        return null;
    }

    public int getInAppAmount(string id)
    {
        InAppData data = getInAppData(id);
        return data != null ? data.amount : 0;
    }

    /// <summary>
    /// Smallest amount among the packs that have one; 0 when none has.
    /// </summary>
    public int getMinimumAmount()
    {
        int minimum = 0;
        foreach (InAppData data in inAppsData)
        {
            // minimum 0 means none found yet, so entries with amount 0 or less are skipped;
            // amounts 0, 50 and 20 give 20.
            if (data.amount > 0 && (minimum == 0 || data.amount < minimum))
            {
                minimum = data.amount;
            }
        }
        return minimum;
    }

    /// <summary>
    /// The store's price once it has one, else the entry's default price; "" for an unknown id.
    /// </summary>
    public string getLocalizedPrice(string id)
    {
        if (isInitialized)
        {
            Product product = storeController.products.WithID(id);
            // The store may not know the id, or may have no price text yet; either way the
            // inspector's default is used.
            if (product != null && !string.IsNullOrEmpty(product.metadata.localizedPriceString))
            {
                return product.metadata.localizedPriceString;
            }
        }
        InAppData data = getInAppData(id);
        return data != null ? data.defLocalizedPrice : "";
    }

    private void Report(string productID, string receipt, PURCHASE_ERROR err)
    {
        // Answers are dropped while no callback has been given.
        if (purchaseCallback != null)
        {
            purchaseCallback(productID, receipt, err);
        }
    }

    private static PURCHASE_ERROR ToError(PurchaseFailureReason reason)
    {
        switch (reason)
        {
            case PurchaseFailureReason.PurchasingUnavailable: return PURCHASE_ERROR.PURCHASING_UNAVAILABLE;
            case PurchaseFailureReason.ExistingPurchasePending: return PURCHASE_ERROR.EXISTING_PURCHASE_PENDING;
            case PurchaseFailureReason.ProductUnavailable: return PURCHASE_ERROR.PRODUCT_UNAVAILABLE;
            case PurchaseFailureReason.SignatureInvalid: return PURCHASE_ERROR.SIGNATURE_INVALID;
            case PurchaseFailureReason.UserCancelled: return PURCHASE_ERROR.USER_CANCELLED;
            case PurchaseFailureReason.PaymentDeclined: return PURCHASE_ERROR.PAYMENT_DECLINED;
            case PurchaseFailureReason.DuplicateTransaction: return PURCHASE_ERROR.DUPLICATE_TRANSACTION;
            default: return PURCHASE_ERROR.UNKNOWN;
        }
    }
}
