// Stand-in for the ad network SDK (HayZap): an ad is ready only after FectchAds; showing one uses
// it up and answers through the callback. The scene's HayZapObject fetches once at start, as the
// SDK does. Not the real SDK; no ad is shown.
using System;
using UnityEngine;

public class HayZapObject : MonoBehaviour
{
    static bool rewardedReady, interstitialReady;

    void Awake() { FectchAds(); }

    public static bool RewardedIsAviailable() { return rewardedReady; }
    public static bool InterstitialIsAviailable() { return interstitialReady; }

    public static void FectchAds()
    {
        rewardedReady = interstitialReady = true;
        Debug.Log("Ads: fetched");
    }

    public static void ShowRewardedAd(Action<bool> callback)
    {
        bool shown = rewardedReady;
        rewardedReady = false;
        Debug.Log(shown ? "Ads: rewarded ad watched" : "Ads: no rewarded ad ready");
        callback(shown);
    }

    public static void ShowInterstitialAd(Action<bool> callback)
    {
        bool shown = interstitialReady;
        interstitialReady = false;
        Debug.Log(shown ? "Ads: interstitial shown" : "Ads: no interstitial ready");
        callback(shown);
    }
}
