/*
 * Sells three non-consumable products through Unity IAP and records each grant in PlayerPrefs.
 * Start registers the product ids and starts initialization with this component as the listener.
 * OnInitialized keeps the store controller and copies each product's localized price into the
 * static strings. RemoveAds, UnlockAllVehicles and UnlockAllLevels use that controller, so they
 * rely on OnInitialized having run first. The store then calls ProcessPurchase, which turns the
 * bought id into saved flags.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases: remove ads, unlock all vehicles and unlock all levels, all non-consumable.
/// LocalPrice reads the static price texts once the store has initialized.
/// </summary>
public class MyIAPManager : MonoBehaviour, IStoreListener {

    /// <summary>
    /// These three price strings stay null until OnInitialized assigns them, and they keep their
    /// values if initialization fails.
    /// </summary>
    public static string removeAdsPriceText;
    public static string unlockAllVehiclesPriceText;
    public static string unlockAllLevelsPriceText;

    /// <summary>
    /// The length of this panel's prices array sets how many Vehicle keys a vehicle unlock writes.
    /// </summary>
    public VehicleSelection vehicleSelection;

    string removeAdsId = "remove_ads";
    string unlockAllVehiclesId = "unlock_all_vehicles";
    string unlockAllLevelsId = "unlock_all_levels";
    /// <summary>
    /// This field is assigned only in OnInitialized.
    /// </summary>
    IStoreController storeController;

    void Start() {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(removeAdsId, ProductType.NonConsumable);
        builder.AddProduct(unlockAllVehiclesId, ProductType.NonConsumable);
        builder.AddProduct(unlockAllLevelsId, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        storeController = controller;
        removeAdsPriceText = controller.products.WithID(removeAdsId).metadata.localizedPriceString;
        unlockAllVehiclesPriceText = controller.products.WithID(unlockAllVehiclesId).metadata.localizedPriceString;
        unlockAllLevelsPriceText = controller.products.WithID(unlockAllLevelsId).metadata.localizedPriceString;
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("Store initialization failed: " + error);
    }

    public void RemoveAds() {
        storeController.InitiatePurchase(removeAdsId);
    }

    public void UnlockAllVehicles() {
        storeController.InitiatePurchase(unlockAllVehiclesId);
    }

    public void UnlockAllLevels() {
        storeController.InitiatePurchase(unlockAllLevelsId);
    }

    /// <summary>
    /// Grants a completed purchase. Every car is saved as owned; an open vehicle panel is updated
    /// too. 14 is the last level, the cap GameManager and LevelSelection use.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        string id = e.purchasedProduct.definition.id;
        if (id == removeAdsId) {
            PlayerPrefs.SetInt("RemoveAds", 1);
        }
        else if (id == unlockAllVehiclesId) {
            // With five prices, this loop saves Vehicle0 through Vehicle4 as 1.
            for (int i = 0; i < vehicleSelection.prices.Length; i++) {
                PlayerPrefs.SetInt("Vehicle" + i, 1);
            }
            // Only an active panel is refreshed here; an inactive one is not called.
            if (vehicleSelection.gameObject.activeInHierarchy) {
                vehicleSelection.VehiclesPurchased();
            }
        }
        else if (id == unlockAllLevelsId) {
            PlayerPrefs.SetInt("LevelsUnlocked", 14);
        }
        // Returning Complete tells Unity IAP that the grant is finished, so the store does not
        // deliver this purchase again.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// A failed purchase is only logged, and no PlayerPrefs key changes.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
        Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
    }
}
