/*
 * Fills a price label in Start from one of MyIAPManager's static price strings, chosen by the
 * first flag set in the order remove ads, all vehicles, all levels. With no flag set, the text is
 * left as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalPrice : MonoBehaviour {
    public Text price;
    public bool isRemoveAd;
    public bool isUnlockAllVehicles;
    public bool isUnlockAllLevels;

    // Use this for initialization
    void Start () {
        if (isRemoveAd) {
            price.text = MyIAPManager.removeAdsPriceText;
        }
        else if (isUnlockAllVehicles) {
            price.text = MyIAPManager.unlockAllVehiclesPriceText;
        }
        else if (isUnlockAllLevels) {
            price.text = MyIAPManager.unlockAllLevelsPriceText;
        }
    }
	
}
