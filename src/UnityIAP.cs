/*
 * Connects to Unity IAP, registers three consumable coin packs and the non-consumable cash
 * doubler, and serves as the IStoreListener. The controller is held in static fields, so a later
 * instance reuses an earlier connection. Start either starts initialization or, when already
 * connected, repeats the doubler check and price labels that OnInitialized would set. Purchases
 * flow from ShopController through Instance into BuyProductID and InitiatePurchase; the store then
 * calls ProcessPurchase, which credits the coin amounts configured on ShopController.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class UnityIAP : MonoBehaviour, IStoreListener {

    private MenuController menuController;

    /// <summary>
    /// Static and shared by all instances; a null value means not yet initialized.
    /// </summary>
    private static IStoreController m_StoreController;     
    private static IExtensionProvider m_StoreExtensionProvider; 

    /// <summary>
    /// Each id is used in AddProduct, WithID and the ProcessPurchase comparisons, so a change must
    /// keep these uses the same.
    /// </summary>
    public static string PRODUCT_SMALL_PACK = "product_small_pack"; 
    public static string PRODUCT_MEDIUM_PACK = "product_medium_pack"; 
    public static string PRODUCT_LARGE_PACK = "product_large_pack"; 
    public static string PRODUCT_CASH_DOUBLER = "product_cash_doubler"; 

    /// <summary>
    /// Set from a receipt or a purchase; ShopController.SetCashDoublerButton reads it.
    /// </summary>
    public static bool cashDoublerPurchased = false;

    public static UnityIAP Instance { get; set; }
    /// <summary>
    /// The most recently awakened instance becomes Instance, the one the shop buttons call.
    /// </summary>
    private void Awake() {
        Instance = this;
    }

    void Start () {
        // Needs an object tagged "MenuController"; ProcessPurchase later uses this cached
        // reference.
        menuController = GameObject.FindGameObjectWithTag("MenuController").GetComponent<MenuController>();

        if (m_StoreController == null) {
            InitializePurchasing();
        } else {
            // hasReceipt restores the non-consumable doubler, and coinDoubler 2 is persisted.
            if (m_StoreController.products.WithID(PRODUCT_CASH_DOUBLER).hasReceipt) {
                cashDoublerPurchased = true;
                CoinManager.coinDoubler = 2;
                PlayerPrefs.SetInt("coinDoubler", 2);
            }

            menuController.shopController.SetCashDoublerButton();

            menuController.shopController.walletOfCashBtnText.text = m_StoreController.products.WithID(PRODUCT_SMALL_PACK).metadata.localizedPriceString.ToString();

            menuController.shopController.bagOfCashBtnText.text = m_StoreController.products.WithID(PRODUCT_MEDIUM_PACK).metadata.localizedPriceString.ToString();

            menuController.shopController.loadOfCashBtnText.text = m_StoreController.products.WithID(PRODUCT_LARGE_PACK).metadata.localizedPriceString.ToString();

            menuController.shopController.cashDoublerBtnText.text = m_StoreController.products.WithID(PRODUCT_CASH_DOUBLER).metadata.localizedPriceString.ToString();
        }       
    }

    /// <summary>
    /// Returns at once when already connected; otherwise initialization runs asynchronously and
    /// ends in OnInitialized or OnInitializeFailed.
    /// </summary>
    public void InitializePurchasing() {
        // If we have already connected to Purchasing ...
        if (IsInitialized()) {
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(PRODUCT_SMALL_PACK, ProductType.Consumable);
        builder.AddProduct(PRODUCT_MEDIUM_PACK, ProductType.Consumable);
        builder.AddProduct(PRODUCT_LARGE_PACK, ProductType.Consumable);
        builder.AddProduct(PRODUCT_CASH_DOUBLER, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);

    }

    /// <summary>
    /// Both references are set together in OnInitialized.
    /// </summary>
    bool IsInitialized() {

        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuySmallPack() {
        BuyProductID(PRODUCT_SMALL_PACK); 
    }

    public void BuyMediumPack() {
        BuyProductID(PRODUCT_MEDIUM_PACK); 
    }

    public void BuyLargePack() {
        BuyProductID(PRODUCT_LARGE_PACK); 
    }

    public void BuyCashDoubler() {
        BuyProductID(PRODUCT_CASH_DOUBLER); 
    }

    /// <summary>
    /// A missing product, an unavailable product or no connection only logs; the outcome of a
    /// started purchase arrives in ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    void BuyProductID(string productId) {

        if (IsInitialized()) {

            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);

            } else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }

        } else {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    // IStoreListener IAP

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        // Stores the controller and extensions, restores the doubler from its receipt, then writes
        // the localized prices into the shop labels.
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        if (m_StoreController.products.WithID(PRODUCT_CASH_DOUBLER).hasReceipt) {
            cashDoublerPurchased = true;
            CoinManager.coinDoubler = 2;
            PlayerPrefs.SetInt("coinDoubler", 2);
        }

        // Found by tag at callback time, not from the cached field.
        MenuController temp = GameObject.FindGameObjectWithTag("MenuController").GetComponent<MenuController>();

        temp.shopController.SetCashDoublerButton();

        temp.shopController.walletOfCashBtnText.text = m_StoreController.products.WithID(PRODUCT_SMALL_PACK).metadata.localizedPriceString.ToString();

        temp.shopController.bagOfCashBtnText.text = m_StoreController.products.WithID(PRODUCT_MEDIUM_PACK).metadata.localizedPriceString.ToString();

        temp.shopController.loadOfCashBtnText.text = m_StoreController.products.WithID(PRODUCT_LARGE_PACK).metadata.localizedPriceString.ToString();

        temp.shopController.cashDoublerBtnText.text = m_StoreController.products.WithID(PRODUCT_CASH_DOUBLER).metadata.localizedPriceString.ToString();
    }

    /// <summary>
    /// Only logs; the store stays uninitialized, so later purchases log "Not initialized".
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {

        // Ids are compared ordinally; the animation indices are 1 to 3 for small, medium and
        // large, and the analytics itemId is 1 to 4.
        if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_MEDIUM_PACK, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // Coin amounts come from ShopController's inspector fields, through the menuController
            // cached in Start.
            CoinManager.AddCoins(menuController.shopController.mediumPackCoins);
            GameObject.FindGameObjectWithTag("MenuController").GetComponent<MenuController>().ShopCoinAnimation(2);

            AnalyticsEvent.Custom("shop_event", new Dictionary<string, object>{
                                        {"shop_event_itemId", 2 },
                                        {"shop_event_levelNumber", GameData.ActualLevelId },
                                        {"shop_event_sectionNumber", GameData.ActualSectionId },
                                    });

        } else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_SMALL_PACK, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            CoinManager.AddCoins(menuController.shopController.smallPackCoins);
            GameObject.FindGameObjectWithTag("MenuController").GetComponent<MenuController>().ShopCoinAnimation(1);

            AnalyticsEvent.Custom("shop_event", new Dictionary<string, object>{
                                        {"shop_event_itemId", 1 },
                                        {"shop_event_levelNumber", GameData.ActualLevelId },
                                        {"shop_event_sectionNumber", GameData.ActualSectionId },
                                    });

        } else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_LARGE_PACK, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            CoinManager.AddCoins(menuController.shopController.largePackCoins);
            GameObject.FindGameObjectWithTag("MenuController").GetComponent<MenuController>().ShopCoinAnimation(3);

            AnalyticsEvent.Custom("shop_event", new Dictionary<string, object>{
                                        {"shop_event_itemId", 3 },
                                        {"shop_event_levelNumber", GameData.ActualLevelId },
                                        {"shop_event_sectionNumber", GameData.ActualSectionId },
                                    });

        } else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_CASH_DOUBLER, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // The doubler is stored in CoinManager and PlayerPrefs; the shop button is then found
            // by the "ShopController" tag.
            CoinManager.coinDoubler = 2;
            PlayerPrefs.SetInt("coinDoubler", 2);

            cashDoublerPurchased = true;

            GameObject.FindGameObjectWithTag("ShopController").GetComponent<ShopController>().SetCashDoublerButton();

            AnalyticsEvent.Custom("shop_event", new Dictionary<string, object>{
                                        {"shop_event_itemId", 4 },
                                        {"shop_event_levelNumber", GameData.ActualLevelId },
                                        {"shop_event_sectionNumber", GameData.ActualSectionId },
                                    });

        } else {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Every branch, including an unrecognized id, returns Complete, which tells Unity IAP the
        // transaction is finished.
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        // Logs the store-specific id and the reason; no state or UI changes.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
