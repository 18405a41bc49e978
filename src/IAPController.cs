using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// Unity IAP listener for one non-consumable, "items_all", which maps to "removeads" on Google
/// Play. Either a receipt found at startup or a processed purchase sets PlayerProfile.adsRemoved
/// and shuts ads down.
/// </summary>
public class IAPController : MonoBehaviour,IStoreListener
{
    private IStoreController m_StoreController;
    /// <summary>
    /// This is static, so the extension provider outlives this instance. IsInitialized still
    /// requires the per-instance controller as well.
    /// </summary>
    private static IExtensionProvider m_StoreExtensionProvider;

    // purchasing product variables
    private int m_SelectedItemIndex = -1;
    private bool m_PurchaseInProgress;
    private Selectable m_InteractableSelectable;

    //Initializes purchasing system
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Both references must be stored first, because IsInitialized gates BuyRemoveAds and
        // RestorePurchases on them.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        Debug.Log("Available items:");
        foreach (var item in controller.products.all)
        {
            if (item.availableToPurchase)
            {
                Debug.Log(string.Join(" - ",
                    new[]
                    {
                        item.metadata.localizedTitle,
                        item.metadata.localizedDescription,
                        item.metadata.isoCurrencyCode,
                        item.metadata.localizedPrice.ToString(),
                        item.metadata.localizedPriceString
                    }));
            }
        }

        // Populate purchases
        if (m_StoreController.products.all.Length > 0) {
            // Stays -1 when the store returned no products.
            m_SelectedItemIndex = 0;
        }

        // Read on every initialization, so an earlier non-consumable purchase removes ads again
        // without a new purchase callback.
        PlayerProfile.adsRemoved = m_StoreController.products.WithID ("items_all").hasReceipt;
        if (PlayerProfile.adsRemoved)
            AdNetworkManager.Instance.killAllAds ();
    }

    //Processes purchase 
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);

        // The product id is not checked. Every processed purchase counts as ad removal, because
        // items_all is the only registered product.
        PlayerProfile.adsRemoved = true;

        AdNetworkManager.Instance.killAllAds ();

        AnalyticsManager.Instance.trackAdsRemoved();

        m_PurchaseInProgress = false;
        // Complete tells Unity IAP the transaction is finished. The entitlement is therefore
        // applied and tracked before returning; Pending would have the purchase redelivered later.
        return PurchaseProcessingResult.Complete;
    }



    //Pop up a failing message
    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        Debug.Log("Purchase failed: " + item.definition.id);
        Debug.Log(r);

        // Cleared on failure as well as on success, so either outcome ends the in-progress state.
        m_PurchaseInProgress = false;

    }

    //Make an error message indicates that it's failed to initialize
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Billing failed to initialize!");
        // Reasons without a case only produce the first log line.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.Log("No products available for purchase!");
                break;
        }
    }

    //flag to indicates if initialized or notify
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    // Use this for initialization
    public void Awake()
    {
        //Initialization of the standard purchase module from Unity
        var module = StandardPurchasingModule.Instance();

        var builder = ConfigurationBuilder.Instance(module);

        // Mock billing stays off, so Windows Store builds use the real store.
        builder.Configure<IMicrosoftConfiguration>().useMockBillingSystem = false;

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

        //Register products using the configuration builder. 
        //The third parameter maps the product to store specific product ids.

        builder.AddProduct("items_all", ProductType.NonConsumable, new IDs() { { "removeads", GooglePlay.Name } });


        //Initialize UnityPurchasing
        UnityPurchasing.Initialize(this, builder);
    }

    //Sync restore purchases
    private void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
    }


    private void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }


    //Buy preset function
    public void BuyRemoveAds()
    {
        string productId = "items_all";

        // Any exception from the lookup or from InitiatePurchase ends in the same four-second
        // warning as the not-found and not-initialized paths.
        try
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    //... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    GameController.Instance.StartCoroutine (GameController.Instance.homeScreen.showBottomWarning("Failed to purchase item.", 4.0f));
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
                GameController.Instance.StartCoroutine (GameController.Instance.homeScreen.showBottomWarning("Failed to purchase item.", 4.0f));
            }
        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            GameController.Instance.StartCoroutine (GameController.Instance.homeScreen.showBottomWarning("Failed to purchase item.", 4.0f));
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            // Nothing is queued here; the caller must ask again once initialization has finished.
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // Use this for update
    public void Update()
    {

    }
}
