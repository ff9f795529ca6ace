// Stand-ins for the two ad services that IAPPanel calls: Unity Ads (namespace
// UnityEngine.Advertisements) and AppLovin. No ad is fetched: a rewarded video is always ready and,
// shown, reports Finished, unless a test's own call sets Advertisement.result to Skipped or Failed.
using System;

namespace UnityEngine.Advertisements {

    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        public static ShowResult result = ShowResult.Finished;

        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId, ShowOptions options) {
            Console.WriteLine("video: " + placementId);
            options.resultCallback(result);
        }
    }
}

public static class AppLovin {
    public static bool IsIncentInterstitialReady() => true;
    public static void ShowRewardedInterstitial() => Console.WriteLine("video: AppLovin rewarded");
}
