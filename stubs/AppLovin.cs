// Stand-in for the AppLovin ad network SDK: prints what an ad would show or hide.
using UnityEngine;

public class AppLovin
{
	public const string AD_POSITION_BOTTOM = "bottom";
	public static bool initialized;
	static bool interstitial, rewarded;

	public static void InitializeSdk()
	{
		initialized = true;
		Log("SDK initialised");
	}

	public static void ShowAd(string adPosition) => Log("banner shown at " + adPosition);
	public static void HideAd() => Log("banner hidden");

	/// <summary>
	/// Here the interstitial is ready at once; the real SDK fetches the ad over the network, so
	/// readiness comes later.
	/// </summary>
	public static void PreloadInterstitial()
	{
		interstitial = true;
		Log("interstitial preloaded");
	}

	public static bool HasPreloadedInterstitial() => interstitial;
	public static void ShowInterstitial() => ShowInterstitial(null);

	public static void ShowInterstitial(string placement)
	{
		interstitial = false;
		Log("interstitial shown" + (placement == null ? "" : " at " + placement));
	}

	public static void LoadRewardedInterstitial()
	{
		rewarded = true;
		Log("rewarded video loaded");
	}

	public static bool IsIncentInterstitialReady() => rewarded;

	static void Log(string message) => Debug.Log("AppLovin: " + message);
}
