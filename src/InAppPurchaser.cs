/*
 * Sets up Unity IAP with one non-consumable no-ads product and two consumable gem products, and
 * routes purchase and restore outcomes back to callers. Start calls InitializePurchasing, which
 * hands this object to UnityPurchasing as its listener; OnInitialized then stores the controller
 * and extension provider in static fields that every lookup and purchase relies on. BuyProductID
 * keeps one pending bool callback in PurchaseResult, and each outcome path (a synchronous failure,
 * ProcessPurchase or OnPurchaseFailed) invokes it and clears it. Price and currency lookups need
 * initialization to have completed.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class InAppPurchaser : Singleton<InAppPurchaser>, IStoreListener
{

    /// <summary>
    /// Static, so these references are shared across instances; IsInitialized requires both of them
    /// to be set.
    /// </summary>
    static IStoreController storeController;          // The Unity Purchasing system
    static IExtensionProvider extensionProvider;      // The store-specific Purchasing subsystems

    System.Action<bool> PurchaseResult;

    protected override void Start()
    {
        base.Start();
        InitializePurchasing();
    }

    public bool IsInitialized()
    {
        Debug.Log("InAppPurchaser Init State = " + (storeController != null && extensionProvider != null));

        return storeController != null && extensionProvider != null;
    }

    /// <summary>
    /// 제품 구매 시스템을 초기화 시킵니다.
    /// </summary>
    public void InitializePurchasing()
    {
        // 이미 초기화 되어있을 경우 건너뜁니다.
        if (IsInitialized())
        {
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var module = StandardPurchasingModule.Instance();

        var builder = ConfigurationBuilder.Instance(module);

        // Each product is registered under the same ID for the Google Play store; a purchase
        // reaches its callback only if the ID matches a case in ProcessPurchase.
        builder.AddProduct("hexagon_noads", ProductType.NonConsumable, new IDs
        {
            {"hexagon_noads", GooglePlay.Name}
        });

        // gems
        builder.AddProduct("hexagon_gem1", ProductType.Consumable, new IDs
        {
            {"hexagon_gem1", GooglePlay.Name}
        });


        builder.AddProduct("hexagon_gem2", ProductType.Consumable, new IDs {
            {"hexagon_gem2", GooglePlay.Name}       
        });
         

        // Asynchronous: the result arrives later through OnInitialized or OnInitializeFailed, so
        // IsInitialized stays false until then.
        UnityPurchasing.Initialize(this, builder);
    }

    public string GetPriceString(string product_id)
    {
        // Assumes OnInitialized has already run, since storeController is only assigned there;
        // returns the store's localized display string.
        var product = storeController.products.WithID(product_id);
        Debug.Log("상품 " + product.metadata.localizedTitle + "(" + product_id + ")의 가격 = " + product.metadata.localizedPriceString);
        return product.metadata.localizedPriceString;
    }

    public decimal GetProductPrice(string product_id)
    {
        var product = storeController.products.WithID(product_id);
        return product.metadata.localizedPrice;
    }

    public string GetCurrency(string product_id)
    {
        var product = storeController.products.WithID(product_id);
        return product.metadata.isoCurrencyCode;
        
    }

    public void BuyProductID(string productId, System.Action<bool> OnPurchaseResult)
    {
        try
        {
            // Stored before any check so every path below, the catch included, reports through the
            // same callback; a new call replaces a callback that is still pending.
            this.PurchaseResult = OnPurchaseResult;

            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                var product = storeController.products.WithID(productId);
                
                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                    storeController.InitiatePurchase(product);
                }
                // Otherwise ...
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    // Failures that happen before the store is contacted are reported
                    // synchronously, and clearing the callback keeps a later store event from
                    // firing it again.
                    PurchaseResult(false);
                    PurchaseResult = null;
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
                PurchaseResult(false);
                PurchaseResult = null;
            }
        }

        catch (System.Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            PurchaseResult(false);
            PurchaseResult = null;
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP.
    public void RestorePurchase(System.Action<bool> resultCallback)
    {
        // Restore reports through resultCallback, not PurchaseResult; restored products still
        // arrive through ProcessPurchase, where PurchaseResult may be null.
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            if (resultCallback != null)
                resultCallback(false);
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = extensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                if (resultCallback != null)
                    resultCallback(result);
            });
        }
        // Otherwise ...
        else
        {
            // Every platform other than the iPhone and macOS players, Google Play included,
            // reports false here.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            if (resultCallback != null)
                resultCallback(false);
        }
    }



    #region IStore Controller
    public void OnInitialized(IStoreController sc, IExtensionProvider ep)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized : PASS");

        // Overall Purchasing system, configured with products for this application.
        storeController = sc;
        // Store specific subsystem, for accessing device-specific store features.
        extensionProvider = ep;
    }

    public void OnInitializeFailed(InitializationFailureReason reason)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + reason);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A product has been purchased by this user.
        Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

        switch (args.purchasedProduct.definition.id)
        {
            case "hexagon_noads":
                // The no-ads flag is set whether the purchase came from BuyProductID or from a
                // restore; the callback is called only if one is pending.
                if (Singleton<GameParameter>.Instance != null)
                {
                    Singleton<GameParameter>.Instance.SetNoAdPuchase();
                }
                else
                {
                    Debug.LogError("게임파라미터 초기화 안됨");
                }

                if (PurchaseResult != null)
                {
                    PurchaseResult(true);
                    PurchaseResult = null;
                }

                break;
            // Gem purchases only signal success here; any gem grant is left to the caller's
            // callback.
            case "hexagon_gem1":
                if (PurchaseResult != null)
                {
                    PurchaseResult(true);
                    PurchaseResult = null;
                }
                break;

            case "hexagon_gem2":
                if (PurchaseResult != null)
                {
                    PurchaseResult(true);
                    PurchaseResult = null;
                }
                break;
        }

        // Returning Complete tells Unity IAP the transaction is finished, so it is not delivered
        // again, even for IDs the switch does not handle.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));

        // The null check matters because a failure can arrive when no purchase callback is
        // pending.
        if (PurchaseResult != null)
        {
            PurchaseResult(false);
            PurchaseResult = null;
        }
    }
    #endregion
}
