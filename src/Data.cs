using UnityEngine;

/// <summary>
/// Rewarded-video callbacks: a finished video pays out on the open store panel.
/// </summary>
public static class Data {

    public static void RewardedAdWatched() {
        Object.FindObjectOfType<IAPPanel>().RewardUser();
    }
}
