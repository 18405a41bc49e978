using UnityEngine;

/// <summary>
/// Banner, interstitial and rewarded video through AppLovin, within the player's ad choices: no
/// banner or interstitial once ads are removed, no rewarded video while video ads are off.
/// </summary>
public class AdNetworkManager : MonoBehaviour
{
    private static AdNetworkManager _instance;

    public static AdNetworkManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(AdNetworkManager)) as AdNetworkManager;
                if (_instance == null)
                {
                    var container = new GameObject("AdNetworkManager");
                    DontDestroyOnLoad(container);
                    _instance = container.AddComponent<AdNetworkManager>();
                }
            }

            return _instance;
        }
    }

    // AppLovin keeps a single banner, so the placement only names the caller.
    public void cacheAndShowBanner(string placement)
    {
        if (PlayerProfile.adsRemoved)
        {
            return;
        }
        AppLovin.ShowAd(AppLovin.AD_POSITION_BOTTOM);
    }

    public void killBanner(string placement)
    {
        AppLovin.HideAd();
    }

    public void cacheInterstitial()
    {
        if (!PlayerProfile.adsRemoved && !AppLovin.HasPreloadedInterstitial())
        {
            AppLovin.PreloadInterstitial();
        }
    }

    public void showInterstitial(string placement)
    {
        if (!PlayerProfile.adsRemoved && AppLovin.HasPreloadedInterstitial())
        {
            AppLovin.ShowInterstitial(placement);
        }
    }

    public void cacheRewardedVideo()
    {
        if (PlayerProfile.videoAdsShown && !AppLovin.IsIncentInterstitialReady())
        {
            AppLovin.LoadRewardedInterstitial();
        }
    }

    public void killAllAds()
    {
        AppLovin.HideAd();
    }
}
