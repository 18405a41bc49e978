using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's progress and choices. They are kept in PlayerPrefs and loaded on first use, so a
/// new launch starts with the last one's.
/// </summary>
public static class PlayerProfile
{
    public static int maxReachedLevel = 1;
    public static Dictionary<int, int> levelStars = new Dictionary<int, int>();
    public static bool audioOn = true;
    public static bool videoAdsShown = true;
    // Set from the store's receipt on every launch, so it is not saved here.
    public static bool adsRemoved;
    public static bool debugMode = false;

    private static string language = string.Empty;

    static PlayerProfile()
    {
        load();
    }

    /// <summary>
    /// Reads everything back from PlayerPrefs and applies the sound setting.
    /// </summary>
    public static void load()
    {
        language = PlayerPrefs.GetString("language", string.Empty);
        readMaxReachedLevel();

        // Stored as "level:stars" pairs separated by commas.
        levelStars = new Dictionary<int, int>();
        foreach (string pair in PlayerPrefs.GetString("levelStars", string.Empty).Split(','))
        {
            string[] parts = pair.Split(':');
            if (parts.Length == 2)
            {
                levelStars[int.Parse(parts[0])] = int.Parse(parts[1]);
            }
        }

        audioOn = PlayerPrefs.GetInt("audioOn", 1) == 1;
        AudioListener.volume = audioOn ? 1 : 0;

        videoAdsShown = true;
        if (PlayerPrefs.HasKey("videoAdsShown"))
        {
            videoAdsShown = bool.Parse(PlayerPrefs.GetString("videoAdsShown"));
        }
    }

    /// <summary>
    /// Empty until a language is saved.
    /// </summary>
    public static string readLanguage()
    {
        return language;
    }

    public static void setLanguage(string code)
    {
        language = code;
        PlayerPrefs.SetString("language", code);
        PlayerPrefs.Save();
    }

    public static int readMaxReachedLevel()
    {
        maxReachedLevel = PlayerPrefs.GetInt("maxReachedLevel", 1);
        return maxReachedLevel;
    }

    public static void setMaxReachedLevel(int level)
    {
        maxReachedLevel = level;
        PlayerPrefs.SetInt("maxReachedLevel", level);
        PlayerPrefs.Save();
    }

    public static void setLevelStars(int level, int stars)
    {
        levelStars[level] = stars;
        List<string> pairs = new List<string>();
        foreach (KeyValuePair<int, int> pair in levelStars)
        {
            pairs.Add(pair.Key + ":" + pair.Value);
        }
        PlayerPrefs.SetString("levelStars", string.Join(",", pairs.ToArray()));
        PlayerPrefs.Save();
    }

    public static void setAudioOn(bool on)
    {
        audioOn = on;
        AudioListener.volume = on ? 1 : 0;
        PlayerPrefs.SetInt("audioOn", on ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Saved as bool.ToString(), which SettingsScreen reads back with bool.Parse.
    /// </summary>
    public static void setVideoAdsShown(bool shown)
    {
        videoAdsShown = shown;
        PlayerPrefs.SetString("videoAdsShown", shown.ToString());
        PlayerPrefs.Save();
    }
}
