/*
 * Store and reward panel. It shows the saved coin total, forwards purchase buttons to a
 * MyIAPManager found in the scene, and plays rewarded ads for two coin packs. A pack button
 * records its choice in currentReward before the ad plays, and RewardUser then grants that pack.
 * Pack 2 pays only on every third view, with its progress kept in the Video2Count pref.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class IAPPanel : MonoBehaviour {

    public Text coinsText;
    public Text reward1Text;
    public Text reward2Text;

    int v1Count;
    int v2Count;
    int currentReward;

    MyIAPManager myIAPManager;

    void Start () {
        myIAPManager = FindObjectOfType<MyIAPManager>();
    }

    private void OnEnable() {
        coinsText.text = PlayerPrefs.GetInt("Coins").ToString();
        // Pack 1 pays on each view, so its progress always reads 0 / 1.
        reward1Text.text = "0 / 1";
        v2Count = PlayerPrefs.GetInt("Video2Count");
        reward2Text.text = v2Count+ " / 3";
    }

    public void RewardCoinPack1() {
        currentReward = 1;
        ShowRewardedAd();
    }
    
    public void RewardCoinPack2() {
        currentReward = 2;
        ShowRewardedAd();
    }

    /// <summary>
    /// Pack 1 adds 300 coins at once. Pack 2 counts views: a saved 2 becomes 3, resets to 0 and
    /// adds 1000 coins. Coins are re-read from prefs each time, so totals changed elsewhere are
    /// kept.
    /// </summary>
    public void RewardUser() {
        if(currentReward == 1) {
            int coins = PlayerPrefs.GetInt("Coins");
            coins += 300;
            PlayerPrefs.SetInt("Coins", coins);
            coinsText.text = coins.ToString();
        }
        else if(currentReward == 2) {
            v2Count++;
            if (v2Count >= 3) {
                v2Count = 0;
                int coins = PlayerPrefs.GetInt("Coins");
                coins += 1000;
                PlayerPrefs.SetInt("Coins", coins);
                coinsText.text = coins.ToString();
            }
            reward2Text.text = v2Count + " / 3";
            PlayerPrefs.SetInt("Video2Count", v2Count);
        }
    }

    public void RemoveAds() {
        myIAPManager.RemoveAds();
    }

    public void UnlockAllVehicles() {
        myIAPManager.UnlockAllVehicles();
    }

    public void UnlockAllLevels() {
        myIAPManager.UnlockAllLevels();
    }

    public void Back() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses Unity Ads when its rewardedVideo placement is ready, and AppLovin's rewarded
    /// interstitial otherwise. When neither is ready, nothing is shown and no reward follows.
    /// </summary>
    public void ShowRewardedAd() {
        if (Advertisement.IsReady("rewardedVideo")) {
            ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else if (AppLovin.IsIncentInterstitialReady()) {
            AppLovin.ShowRewardedInterstitial();
        }
    }
    void HandleShowResult(ShowResult result) {
        switch (result) {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                Data.RewardedAdWatched();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

}
