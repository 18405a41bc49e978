/*
 * Reports player actions as Unity Analytics custom events. Instance finds the manager in the scene
 * or creates one on a new object kept across scene loads. Each track method hands one fixed event
 * name, plus level data where it has any, to send, which passes them to Analytics.CustomEvent.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

/// <summary>
/// Sends one analytics event for each tracked player action.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    private static AnalyticsManager _instance;

    public static AnalyticsManager Instance
    {
        get
        {
            // The scene is searched only while no instance is cached; if none is found, a new
            // object is made and DontDestroyOnLoad keeps it through scene changes.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(AnalyticsManager)) as AnalyticsManager;
                if (_instance == null)
                {
                    var container = new GameObject("AnalyticsManager");
                    DontDestroyOnLoad(container);
                    _instance = container.AddComponent<AnalyticsManager>();
                }
            }

            return _instance;
        }
    }

    public void trackLevelStart(int level)
    {
        send("levelStart", new Dictionary<string, object> { { "level", level } });
    }

    /// <summary>
    /// Sends the three values under the keys level, reason and ballsLeft.
    /// </summary>
    public void trackLevelFail(int level, int reason, int ballsLeft)
    {
        send("levelFail", new Dictionary<string, object> { { "level", level }, { "reason", reason }, { "ballsLeft", ballsLeft } });
    }

    public void trackLeaderboardChecked()
    {
        send("leaderboardChecked");
    }

    public void trackShareGame()
    {
        send("shareGame");
    }

    public void trackShareGameDone()
    {
        send("shareGameDone");
    }

    public void trackRateGame()
    {
        send("rateGame");
    }

    public void trackAdsRemoved()
    {
        send("adsRemoved");
    }

    public void trackRemoveAdsClicked()
    {
        send("removeAdsClicked");
    }

    public void trackOpenVideoAds()
    {
        send("openVideoAds");
    }

    public void trackCloseVideoAds()
    {
        send("closeVideoAds");
    }

    public void trackAudioOn()
    {
        send("audioOn");
    }

    public void trackAudioOff()
    {
        send("audioOff");
    }

    public void trackOpenFacebookPage()
    {
        send("openFacebookPage");
    }

    public void trackOpenTwitterPage()
    {
        send("openTwitterPage");
    }

    public void trackOpenCynevoPage()
    {
        send("openCynevoPage");
    }

    /// <summary>
    /// Events with no fields pass null as data.
    /// </summary>
    private void send(string eventName, Dictionary<string, object> data = null)
    {
        Analytics.CustomEvent(eventName, data);
    }
}
