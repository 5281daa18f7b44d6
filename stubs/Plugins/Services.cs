// Stand-in for the game's ad, in-app purchase and social services, which are not rebuilt: no ad is ever ready, the store answers unpaid, scores are only printed.
using System;
using UnityEngine;

public class AdsManager
{
    public static AdsManager self = new AdsManager();

    public bool IsOccupied() { return false; }

    public static bool ShowRewardedVideo(Action onFinished)
    {
        Debug.Log("Ads: no rewarded video is ready");
        return false;
    }

    public static void ShowInterstitial(Action onClosed)
    {
        if (onClosed != null) onClosed();
    }
}

public class IAPManager : MonoBehaviour
{
    public static bool busy = false;

    public static bool IsInitialized() { return true; }

    public void RestorePurchases() { Debug.Log("Store: no purchases to restore"); }
    public static void PurchaseNoAds() { Debug.Log("Store: purchase of No Ads failed, nothing was paid"); }
    public static void PurchaseUnlimitedRevives() { Debug.Log("Store: purchase of Unlimited Revives failed, nothing was paid"); }
}

public static class IAPShop
{
    public static void Open() { Debug.Log("Store: the store is unavailable"); }

    // The shop never opens, so there is nothing to close.
    public static void Close() { }
}

public static class SocialManager
{
    public static void SubmitScore(string board, long score) { Debug.Log("Score " + score + " submitted to " + board); }
}
